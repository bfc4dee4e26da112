/*
 * Shows a modal serial-port dialog whose DialogResult tells the caller what happened. A ten-second
 * countdown closes it with No unless a port is picked. Connect opens the port at 9600 baud and
 * sends a newline; an OK reply triggers a version read, and the GET reply lines fill fileb and set
 * currentver. The upload button asks the device for a put, and every PUT:START or PUT:CONT reply
 * gets one hex line from data until PUT:DONE. Text from the serial thread gathers in RxString
 * under rxlock and is parsed on the UI thread. A one-second watchdog closes the dialog with Yes
 * once done, or with Cancel when txindex stalls.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace TouchITPlugin
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.etsbutton = new System.Windows.Forms.Button();
            this.connectbutton = new System.Windows.Forms.Button();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.usbbutton = new System.Windows.Forms.Button();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.USBlabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(46, 24);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(119, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // etsbutton
            // 
            this.etsbutton.Location = new System.Drawing.Point(46, 151);
            this.etsbutton.Name = "etsbutton";
            this.etsbutton.Size = new System.Drawing.Size(193, 23);
            this.etsbutton.TabIndex = 1;
            this.etsbutton.Text = "Full ETS-Download";
            this.etsbutton.UseVisualStyleBackColor = true;
            // 
            // connectbutton
            // 
            this.connectbutton.Location = new System.Drawing.Point(171, 22);
            this.connectbutton.Name = "connectbutton";
            this.connectbutton.Size = new System.Drawing.Size(68, 23);
            this.connectbutton.TabIndex = 2;
            this.connectbutton.Text = "Connect";
            this.connectbutton.UseVisualStyleBackColor = true;
            this.connectbutton.Click += new System.EventHandler(this.connectbutton_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
            // 
            // usbbutton
            // 
            this.usbbutton.Location = new System.Drawing.Point(46, 75);
            this.usbbutton.Name = "usbbutton";
            this.usbbutton.Size = new System.Drawing.Size(193, 23);
            this.usbbutton.TabIndex = 3;
            this.usbbutton.Text = "USB-Download";
            this.usbbutton.UseVisualStyleBackColor = true;
            this.usbbutton.Click += new System.EventHandler(this.usbbutton_Click);
            // 
            // progress
            // 
            this.progress.Location = new System.Drawing.Point(46, 104);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(193, 23);
            this.progress.TabIndex = 4;
            // 
            // USBlabel
            // 
            this.USBlabel.AutoSize = true;
            this.USBlabel.Location = new System.Drawing.Point(43, 59);
            this.USBlabel.Name = "USBlabel";
            this.USBlabel.Size = new System.Drawing.Size(173, 13);
            this.USBlabel.TabIndex = 5;
            this.USBlabel.Text = "USB-Download for Parameters only";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(287, 192);
            this.Controls.Add(this.USBlabel);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.usbbutton);
            this.Controls.Add(this.connectbutton);
            this.Controls.Add(this.etsbutton);
            this.Controls.Add(this.comboBox1);
            this.Name = "Form1";
            this.Text = "TouchIT";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Index of the next byte of data to send. It is set to -1 after PUT:DONE so the watchdog
        /// can tell a finished upload from a stalled one.
        /// </summary>
        private int txindex = 0;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button etsbutton;
        private System.Windows.Forms.Button connectbutton;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Button usbbutton;
        private System.Windows.Forms.ProgressBar progress;
        /// <summary>
        /// The txindex value seen at the previous watchdog tick; an unchanged value on the next
        /// tick closes the dialog.
        /// </summary>
        private int progressindex = 0;
        private System.Windows.Forms.Label USBlabel; 
        /// <summary>
        /// Starts null. += treats null as empty, and TestRx is only queued after an append, so it
        /// never sees null here.
        /// </summary>
        private string RxString;
        /// <summary>
        /// Guards RxString, which the serial port's thread fills and TestRx empties.
        /// </summary>
        private readonly object rxlock = new object();
        /// <summary>
        /// Exclusive end index for put_file_line. It starts as the image length and is overwritten
        /// with 28672 for versions above 2002.
        /// </summary>
        private int datalen;
        byte[] data;
        System.Timers.Timer tmr;
        System.Windows.Forms.Timer download_tmr;
        /// <summary>
        /// Seconds left in the startup countdown. DownloadTimerTimeout takes one off per tick and
        /// closes the dialog when it reaches 0.
        /// </summary>
        private int timeout_timer_cnt = 10;
        /// <summary>
        /// Stays 0 until the version file is read, then holds major*1000+minor as built in TestRx.
        /// While it is 0, OK replies trigger the version request.
        /// </summary>
        private int currentver;
        /// <summary>
        /// Bytes of the current GET transfer. They are cleared on its START line and filled by
        /// line_to_data.
        /// </summary>
        System.Collections.Generic.List<byte> fileb = new System.Collections.Generic.List<byte>();

        /// <summary>
        /// CONNECTED and BUSY set the same controls; only usbbutton_Click tells them apart through
        /// actconnstate.
        /// </summary>
        private enum connstate{CHOOSE, IDLE, CONNECTED, BUSY}
        private connstate actconnstate;
        public Form1(byte[] datain)
        {
            InitializeComponent();
            comboBox1.Items.Add("Choose COM-Port");
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                comboBox1.Items.Add(port);
            }
            this.FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            comboBox1.SelectedIndex = 0;
            data = datain;
            set_connection_active(connstate.CHOOSE);
            // The form as SynchronizingObject makes Elapsed run on the UI thread, which owns the
            // form and txindex.
            tmr = new System.Timers.Timer(1000);
            tmr.SynchronizingObject = this;
            tmr.Elapsed += OnTimedEvent;
            download_tmr = new System.Windows.Forms.Timer();
            download_tmr.Interval = 1000;
            download_tmr.Tick += DownloadTimerTimeout; 
            datalen = datain.Length;
            // A button with a DialogResult closes the modal form with that value, so a click here
            // gives No, the same result as the countdown running out.
            etsbutton.DialogResult = DialogResult.No;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            set_connection_active(comboBox1.SelectedIndex == 0 ? connstate.CHOOSE : connstate.IDLE);
            connectbutton.Enabled = !(comboBox1.SelectedIndex == 0);
            if (comboBox1.SelectedIndex != 0) {
                // Picking a real port stops the countdown for good; going back to the placeholder
                // does not restart it.
                download_tmr.Stop();
                etsbutton.Text = "Full ETS Download";
            }
        }

        private void connectbutton_Click(object sender, EventArgs e)
        {
            if (serialPort1.IsOpen == false)
            {
                try
                {
                    serialPort1.PortName = comboBox1.SelectedItem.ToString();
                    serialPort1.BaudRate = 9600;
                    serialPort1.Open();
                    serialPort1.Handshake = Handshake.None;
                    serialPort1.ReadExisting();
                    serialPort1.NewLine = "\n";
                }
                catch (Exception)
                {
                    // A port that cannot be opened ends the dialog with Cancel, which the plugin
                    // turns into a No Connection exception.
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    try
                    {
                        this.Close();
                    }
                    catch (Exception)
                    {
                        throw new System.InvalidOperationException("Error");
                    }
                } 
            }
            if (serialPort1.IsOpen == true)
            {
                serialPort1.ReadExisting();
                serialPort1.Write("\n");
                // The watchdog starts with txindex and progressindex both 0. Unless a reply ending
                // in DONE stops it before its first tick, the dialog closes with Cancel about one
                // second later.
                tmr.Start();
            }
        }

        private void set_connection_active(connstate s)
        {
            switch (s)
            {
                case connstate.CHOOSE:
                    comboBox1.Enabled = true;
                    connectbutton.Enabled = false;
                    usbbutton.Enabled = false;
                    break;
                case connstate.IDLE:
                    comboBox1.Enabled = true;
                    connectbutton.Enabled = true;
                    usbbutton.Enabled = false;
                    break;
                case connstate.CONNECTED:
                    comboBox1.Enabled = false;
                    connectbutton.Enabled = false;
                    usbbutton.Enabled = true;
                    break;
                case connstate.BUSY:
                    comboBox1.Enabled = false;
                    connectbutton.Enabled = false;
                    usbbutton.Enabled = true;
                    break;
                default:
                    break;
            }
            actconnstate = s;
        }

        private void usbbutton_Click(object sender, EventArgs e)
        {
            // While an upload is running, a second click only sends a bare newline instead of
            // starting another put.
            if (actconnstate == connstate.BUSY) { serialPort1.Write("\n"); return; }
            set_connection_active(connstate.BUSY);
            // With the encoding from TestRx, 2002 means version 2.2, so 2.3 and later get the
            // first command and older versions get the second.
            if(currentver > 2002)
            serialPort1.Write("put parse_knx_config\n");
            else serialPort1.Write("put /opt/config/knx_config\n");
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (progressindex == txindex)
            {
                // Example: after PUT:DONE both indexes are -1, so the next tick closes with Yes;
                // equal indexes of any other value give Cancel.
                this.DialogResult = (txindex == -1 ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.Cancel);
                try
                {
                    this.Close();
                }
                catch (Exception)
                {
                    throw new System.InvalidOperationException("Error");
                }
            }
            else
                progressindex = txindex;
        }

        void  DownloadTimerTimeout(Object source, EventArgs e)
        {
            // Once the count has reached 0, further ticks do nothing, so Close is tried only once.
            if (timeout_timer_cnt == 0) return;
            timeout_timer_cnt--;
            if (timeout_timer_cnt == 0)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.No;
                try
                {
                    this.Close();
                }
                catch (Exception)
                {
                    throw new System.InvalidOperationException("Error");
                }
            }
            else
            {
                // Example: the first tick turns 10 into 9 and shows 9 s. The tenth tick reaches 0
                // and closes with No, about ten seconds after load.
                etsbutton.Text = "Full ETS Download in "+ timeout_timer_cnt + " s";
            }
        }

        /// <summary>
        /// Turns pairs of hex digits into bytes appended to fileb. An odd last character is dropped
        /// and a pair that is not hex is skipped, so "0AzZ1" adds only 0x0A.
        /// </summary>
        private void line_to_data(string s)
        {
            for (int i = 0; i < s.Length/2; i++  )
            {
                string tmp = s.Substring(i*2, 2);
                try { fileb.Add(Byte.Parse(tmp, System.Globalization.NumberStyles.AllowHexSpecifier)); } catch (Exception)  { }              
            }
        }

        /// <summary>
        /// Sends the next slice of data as one line of up to 32 bytes, each as two uppercase hex
        /// digits, or sends DONE once txindex has reached datalen.
        /// </summary>
        private void put_file_line()
        {
            int actmaxlen = datalen - txindex;
            // Example: for a version above 2002, indexes 18421 to 28671 are sent, which is 10251
            // bytes, as 320 full lines and one line of 11 bytes.
            if (actmaxlen > 32) actmaxlen = 32;
            if (actmaxlen <= 0) {serialPort1.Write("DONE\n");}
            else
            {
                string tosend = "";
                for (int i = 0; i < actmaxlen; i++)
                {
                    tosend += data[txindex + i].ToString("X2");
                }
                tosend += "\n";
                serialPort1.Write(tosend);
                txindex += actmaxlen;
                USBlabel.Text = "" + txindex;
            }
            // This is an integer percent of datalen. The first line for a version above 2002
            // leaves txindex at 18453, which gives 64.
            progress.Value = (100*txindex) / datalen;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timers would otherwise go on firing on the closed dialog.
            tmr.Stop();
            download_tmr.Stop();
            try
            {
                // An IOException from closing the port is swallowed so the form still closes.
                if (this.serialPort1.IsOpen)
                    this.serialPort1.Close();
            }
            catch (System.IO.IOException) { }
        }

        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the serial port's own thread, not on the UI thread.
            string res = serialPort1.ReadExisting();
            // Text gathers in the order it arrives. TestRx runs on the UI thread through
            // BeginInvoke, so closing the port never waits on this thread.
            lock (rxlock)
                RxString += res;
            this.BeginInvoke(new EventHandler(TestRx));
        }

        private void TestRx(object sender, EventArgs e)
        {
            // Text is parsed once it ends with a newline, a carriage return or DONE. RxString is
            // cleared here, so an unfinished last line is parsed as it stands.
            string[] bufsplit;
            lock (rxlock)
            {
                if (!(RxString.EndsWith("\n") || RxString.EndsWith("DONE") || RxString.EndsWith("\r")))
                    return;
                // Only \n splits lines; a trailing \r is removed by the Trim below.
                bufsplit = RxString.Split(new char[] { '\n' });
                RxString = "";
            }
            foreach (string bufline in bufsplit)
            {
                string line = bufline.Trim();
                if (line.Equals("")) continue;

                // Any line ending in DONE stops the watchdog. For the version GET, this keeps the
                // watchdog from closing the dialog after Connect. For PUT:DONE, the stop comes
                // before the Start below, so the timer ends up running.
                if (line.EndsWith("DONE"))
                    tmr.Stop();
                if (line.StartsWith("OK") && currentver == 0)
                    serialPort1.Write("get /opt/config/version_history\n");

                if (line.StartsWith("PUT:"))
                {
                    if (line.EndsWith("START"))
                    {
                        // Versions above 2002 send only indexes 18421 up to 28672 of the image;
                        // older versions send all of it from 0.
                        txindex = (currentver > 2002) ? 18421 : 0;
                        if (currentver > 2002)
                            datalen = 28672;
                        put_file_line();
                    }
                    else if (line.Equals("PUT:CONT"))
                    {
                        put_file_line();
                    }
                    else if (line.Equals("PUT:DONE"))
                    {
                        USBlabel.Text = "DONE";
                        set_connection_active(connstate.CONNECTED);
                        // -1 in both indexes marks success for the watchdog, and the return drops
                        // any lines still left in this batch.
                        txindex = (progressindex = -1);
                        tmr.Start();
                        return;
                    }
                }
                else if (line.StartsWith("GET"))
                {
                    // A data line with five or more parts has the path in part 3 and the hex in
                    // part 4; a shorter one has them in parts 1 and 2.
                    string[] words = line.Split(new char[] { ':' });
                    if (line.EndsWith("START"))
                    {
                        // A new transfer drops any bytes left from an earlier one.
                        fileb.Clear();
                    }
                    else if (line.EndsWith("DONE"))
                    {
                        if (words[1].Equals("/opt/config/version_history"))
                        {
                            string aText = Encoding.ASCII.GetString(fileb.ToArray());
                            string[] verparts = aText.Split(new char[] { '.' });
                            // An empty reply or a non-numeric major part leaves currentver at 0
                            // and the dialog unconnected.
                            if (verparts.Length != 0 && int.TryParse(verparts[0], out currentver))
                            {
                                // The text is read as major.minor. Example: "2.3" gives 2003, "2"
                                // alone gives 2, and a non-numeric minor such as "2.x" gives 2000.
                                if (verparts.Length > 1)
                                    currentver = 1000 * currentver + (int.TryParse(verparts[1], out int minor) ? minor : 0);
                                serialPort1.Write("\n");
                                USBlabel.Text = "Version: " + aText;
                                set_connection_active(connstate.CONNECTED);
                            }
                        }
                    }
                    else if (words.Length > 4)
                    {
                        if (words[3].Equals("/opt/config/version_history"))
                        {
                            try { line_to_data(words[4]); } catch (Exception) { }
                        }
                    }
                    else
                    {
                        if (words[1].Equals("/opt/config/version_history"))
                        {
                            try { line_to_data(words[2]); } catch (Exception) { }
                        }
                    }
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The countdown starts when the form loads, so it only counts time while the dialog is
            // shown.
            download_tmr.Start();
        }
    }
}
