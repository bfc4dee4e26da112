/*
 * Drives a device over a serial line with a line-based text protocol. The form sends one-line
 * commands (ls, rm, get, put, update, snapshot, reboot), and the device's replies arrive on the
 * serial worker thread, are buffered in RxString and are parsed on the UI thread by TestRx. TestRx
 * picks an action by the reply's prefix: it answers each CONT request with one hex line of the
 * file being sent, gathers GET data into fileb and saves it at DONE, and fills the list boxes from
 * LS lines. current_constate and set_connection_active decide which controls are usable.
 * currentver, read from the device's version file after connecting, gates features;
 * ConnectionTimer closes the port if that read does not finish in time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Versions are held as major * 1000 + minor, so 2008 is 2.8. update_button_Click sends the
        /// built-in update only below this value and from minver up; at or above it, it offers a
        /// snapshot upload instead.
        /// </summary>
        private int actver = 2008;
        private int minver = 2002;
        /// <summary>
        /// Text received but not yet parsed. It starts null, and += in serialPort1_DataReceived
        /// treats null as empty, so the first chunk needs no special case.
        /// </summary>
        private string RxString;
        /// <summary>
        /// Guards RxString, which the serial port's thread fills and TestRx empties, and rxposted.
        /// </summary>
        private readonly object rxlock = new object();
        /// <summary>
        /// A TestRx call is waiting on the UI thread; it takes everything received until it runs.
        /// </summary>
        private bool rxposted;
        private byte[] buffer = new Byte[128];
        /// <summary>
        /// Bytes sent so far in the current transfer. For the built-in update it is also the read
        /// position in the resource, so it must be reset to 0 before each transfer starts.
        /// </summary>
        private int txindex;
        /// <summary>
        /// 0 means the version is unknown. TestRx requests the version file while it is 0, and
        /// disconnect and reboot reset it so the next connection reads it again.
        /// </summary>
        private int currentver;
        /// <summary>
        /// Bytes of the GET transfer in progress. GET START clears it and each data line appends to
        /// it; the DONE handler writes it to a file.
        /// </summary>
        private List<byte> fileb = new List<byte>();

        /// <summary>
        /// Local files waiting to be uploaded. upload_files removes the first entry when it opens
        /// it, and each PUT:DONE calls upload_files again until the list is empty.
        /// </summary>
        private List<String> filelist = new List<string>();
        /// <summary>
        /// Target folder of the queued uploads, kept here so PUT:DONE can start the next file into
        /// the same folder.
        /// </summary>
        private String upload_dir = "/tmp/";
        /// <summary>
        /// Starts as UNDEF so the constructor's first set_connection_active(CHOOSE) is not skipped
        /// by that method's equal-state check.
        /// </summary>
        private connstate current_constate = connstate.UNDEF;

        /// <summary>
        /// Selects the data that UPDATE:START and UPDATE:CONT send: true reads strm (a file chosen
        /// by the user), false reads the built-in update resource.
        /// </summary>
        private bool update_from_file;
        /// <summary>
        /// Open source stream of the current put or file-based update. put_file_line closes it and
        /// sets it to null when it reads no more bytes.
        /// </summary>
        public Stream strm;

        public Form1()
        {
            InitializeComponent();

            // The placeholder must be added before set_connection_active(CHOOSE), because that
            // call sets SelectedIndex to 0, which needs at least one item.
            comboBox1.Items.Add("Choose COM-Port");
            set_connection_active(connstate.CHOOSE);
            foreach (string s in SerialPort.GetPortNames())
            {
                comboBox1.Items.Add(s);
            }

            // This change, and the one inside set_connection_active, raises SelectedIndexChanged.
            // The handler asks for CHOOSE again, which returns at once because the state is
            // already CHOOSE.
            comboBox1.SelectedIndex = 0;

            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            openFileDialog1.InitialDirectory = Application.UserAppDataPath;
            saveFileDialog1.InitialDirectory = Application.UserAppDataPath;
            openFileDialog1.RestoreDirectory = true;
            saveFileDialog1.RestoreDirectory = true;
            // Clears the designer's default file name so the dialog does not prefill it.
            openFileDialog1.FileName = "";
            
            try
            {
            	// A missing or unreadable about file only shows a message; the form still opens,
            	// with the About box empty.
            	richTextBox1.LoadFile(Application.StartupPath + "\\" + "AboutFile.rtf");
            }
            catch (System.Exception)
            {
            	MessageBox.Show("File not found : " +  Application.StartupPath + "\\" + "AboutFile.rtf" + " Continue?", Application.StartupPath + "\\" + "AboutFile.rtf", MessageBoxButtons.OK);
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the placeholder entry, so only a real port name makes Connect usable.
            set_connection_active(comboBox1.SelectedIndex > 0 ? connstate.IDLE : connstate.CHOOSE);
        }

        /// <summary>
        /// Sends the next chunk of the built-in update as one text line of hex, at most 32 bytes
        /// (64 characters) per line. With a 100-byte resource and txindex 96, 96 + 32 &lt; 100 is
        /// false, so len becomes 4 and 8 hex characters go out. txindex then reaches 100, and DONE
        /// follows in the same call.
        /// </summary>
        private void put_updline()
        {
            int len = 32;

            if (!(txindex + len < Properties.Resources.update.Length))
            {
                len = Properties.Resources.update.Length - txindex;
            }

            string txline = "";
            for (int i = 0; i < len; i++, txindex++)
            {
                // "X2" gives two uppercase hex digits per byte, so 10 becomes "0A" and each byte
                // always takes exactly two characters.
                txline += Properties.Resources.update[txindex].ToString("X2");
            }
            txline += "\n";
            serialPort1.Write(txline);
            if (Properties.Resources.update.Length <= txindex)
            {
                serialPort1.Write("DONE\n");
            }

            // Integer division truncates, so 33 of 320 bytes shows as 10 %.
            int progr = (txindex * 100) / Properties.Resources.update.Length;
            print_label_status("UPD: " + progr + " % of " + Properties.Resources.update.Length + "Byte");
        }

        /// <summary>
        /// Sends the next chunk of strm in the same hex-line form as put_updline. The end is
        /// signalled one request later: the call that reads 0 bytes sends DONE and closes the
        /// stream. With strm null it sends nothing.
        /// </summary>
        private void put_file_line()
        {
            byte[] line = new Byte[32];

            if (strm == null)
                return;

            int len = strm.Read(line, 0, 32); // try read 32 Bytes

            if (len <= 0)
            {
                serialPort1.Write("DONE\n");
                strm.Close();
                strm = null;
                return;
            }

            string txline = "";
            for (int i = 0; i < len; i++)
            {
                txline += line[i].ToString("X2");
            }
            txline += "\n";
            serialPort1.Write(txline);

            txindex += len;

            // Only the running byte count is shown, because the total is not used here.
            print_label_status("" + txindex);
            
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. It parses every complete line received so
        /// far, so several device replies can be handled in one call.
        /// </summary>
        private void TestRx(object sender, EventArgs e)
        {
            string[] stringArray;
            lock (rxlock)
            {
                rxposted = false;
                // A chunk that ends mid-line stays buffered. rxposted has already been cleared, so
                // the next received chunk posts a new call, which sees the joined text.
                if (!(RxString.EndsWith("\n") || RxString.EndsWith("DONE")))
                    return;

                // A trailing newline leaves an empty last element, and Trim below turns a "\r\n"
                // ending into plain text, so the empty-string check skips such pieces.
                stringArray = RxString.Split('\n');
                RxString = "";
            }
            foreach (string st1 in stringArray)
            {
                string st = st1.Trim();
                if (!st.Equals(""))
                {
                    // Any line ending in START or DONE changes the busy state before the prefix
                    // checks below run. For example, "PUT:START" both marks the form BUSY and
                    // starts the transfer.
                    if (st.EndsWith("START"))
                    {
                        set_connection_active(connstate.BUSY);
                    }
                    else
                    if (st.EndsWith("DONE"))
                    {
                        if (current_constate == connstate.BUSY)
                            set_connection_active(connstate.CONNECTED);
                    }

                    // An OK reply while the version is unknown starts the version read. This is
                    // how the blank line sent by connect_button_Click leads to a connection.
                    if (st.StartsWith("OK"))
                    {
                        if (current_constate == connstate.BUSY)
                            set_connection_active(connstate.CONNECTED);

                        if (currentver == 0)
                            serialPort1.Write("get /opt/config/version_history\n");
                    }
                    else
                    if (st.Equals("UPDATE:START"))
                    {
                        // The device drives the transfer: txindex restarts at 0, the first line is
                        // sent now, and each UPDATE:CONT asks for exactly one more line. With a
                        // 320-byte file the first 32-byte line shows 32 * 100 / 320 = 10 %. The
                        // size is taken before the first line, which closes an empty file, and its
                        // check keeps that file from dividing by zero.
                        txindex = 0;
                        if (update_from_file)
                        {
                            int size = (int) strm.Length;
                            put_file_line();

                            if (size != 0)
                            {
                                int i = (txindex*100)/size;
                                label3.Text = "UPD: " + i + " % of " + size + "Byte";
                            }
                        }
                        else
                            put_updline();
                    }
                    else
                    if (st.Equals("UPDATE:CONT"))
                    {
                        if (update_from_file)
                            put_file_line();
                        else
                            put_updline();
                    }
                    else
                    if (st.Equals("UPDATE:DONE"))
                    {
                        if (update_from_file)
                        {
                            update_from_file = false;
                            label3.Text = "READY";
                        }
                        else
                        {
                            print_label_status("READY");
                            currentver = 0;  //read new version !
                            serialPort1.Write("get /opt/config/version_history\n");
                        }
                    }
                    else
                    if (st.Equals("LS:START"))
                    {
                        print_label_status("LS");
                    }
                    else
                    if (st.Equals("LS:DONE"))
                    {
                        print_label_status("READY");
                    }
                    else
                    if (st.StartsWith("LS:"))
                    {
                        // Lines have the form LS:index:folder:name. Index "0" clears the matching
                        // box first, so a new listing replaces the old one; for example,
                        // "LS:0:/opt/icons/usr:a.png" empties usericonsbox and adds a.png. Lines
                        // for other folders are ignored.
                        var words = st.Split(':');
                        if (words[2].Equals("/opt/bin/logic/functions"))
                        {
                            if (words[1].Equals("0"))
                                functions_listbox.Items.Clear();

                            //handle tst.lua with care. May get deleted!
                            if(!words[3].Equals("tst.lua"))
                                functions_listbox.Items.Add(words[3]);
                        }
                        if (words[2].Equals("/opt/languages/usr"))
                        {
                            if (words[1].Equals("0"))
                                languagebox.Items.Clear();
                            languagebox.Items.Add(words[3]);
                        }
                        if (words[2].Equals("/opt/images/usr/screensaver"))
                        {
                            if (words[1].Equals("0"))
                                screensaverbox.Items.Clear();
                            screensaverbox.Items.Add(words[3]);
                        }
                        if (words[2].Equals("/opt/icons/usr"))
                        {
                            if (words[1].Equals("0"))
                                usericonsbox.Items.Clear();
                            usericonsbox.Items.Add(words[3]);
                        }
                    }
                    else
                    if (st.StartsWith("PUT:"))
                    {
                        // The device requests the put data line by line: START resets the count
                        // and sends the first line, and each CONT sends exactly one more.
                        if (st.EndsWith("START"))
                        {
                            txindex = 0;
                            put_file_line();
                        }
                        else
                        if (st.Equals("PUT:CONT"))
                        {
                            put_file_line();
                        }
                        else
                        if (st.Equals("PUT:DONE"))
                        {
                            print_label_status("READY");
                            // After a file finishes, a blank line is sent and the next queued
                            // file, if any, is started in the same folder. With an empty queue
                            // upload_files sends nothing, and the chain ends.
                            serialPort1.Write("\n");
                            upload_files(upload_dir);
                        }

                    }
                    else
                    if (st.StartsWith("GET"))
                    {
                        // GET replies come as GET:name:START, as data lines GET:name:hex (or a
                        // longer form with the name in field 3 and the hex in field 4), and as
                        // GET:name:DONE. The name decides where the gathered bytes go.
                        var words = st.Split(':');


                        if (st.EndsWith("START"))
                        {
                            fileb.Clear();
                        }
                        else
                        if (st.EndsWith("DONE"))
                        {
                            if (words[1].Equals("/opt/config/version_history"))
                            {
                                byte[] b1 = fileb.ToArray();
                                string s = System.Text.Encoding.ASCII.GetString(b1);
                                // The label is only updated when bytes arrived, so an empty reply
                                // keeps the empty text set on connect.
                                if(fileb.Count > 0)
                                    versionlabel.Text = "Version: " + s;

                                // Version text "major.minor" becomes major * 1000 + minor: "2.8"
                                // gives 2008 and "3.12" gives 3012. A non-numeric minor such as
                                // "2.x" gives 2000, and text with no dot keeps only the major
                                // number. int.TryParse accepts surrounding whitespace, so a
                                // trailing newline still parses. An empty reply or a non-numeric
                                // major part leaves currentver at 0, and ConnectionTimer then
                                // closes the port.
                                string[] splitstring = s.Split('.');
                                if (splitstring.Count() != 0 && int.TryParse(splitstring[0], out currentver))
                                {
                                    if (splitstring.Count() > 1)
                                    {
                                        try
                                        {
                                            currentver = (1000 * currentver) + int.Parse(splitstring[1]);
                                        }
                                        catch (FormatException e1)
                                        {
                                            currentver = 1000 * currentver;
                                        }
                                    }

                                    // Resetting the state directly makes the following CONNECTED
                                    // call re-run its switch, which re-applies the version-gated
                                    // controls with the new currentver even if the form was
                                    // already CONNECTED.
                                    current_constate = connstate.UNDEF;
                                    set_connection_active(connstate.CONNECTED);
                                }
                            	
                            	// Only a parsed version stops the timer. "1.0" gives 1000, which
                            	// is not above 1000, so the timer keeps running and its tick
                            	// closes the port.
                            	if(currentver > 1000)
                            	{
                            		ConnectionTimer.Enabled = false;
                            	}
                             }
                            else
                            if (words[1].Equals("/opt/config/knx_config"))
                            {
                                // The knx_config bytes are saved to a file the user chooses, and
                                // that file is then attached to a mail through SendFileTo.MAPI.
                                // Cancelling the dialog drops the data, and fileb is cleared at
                                // the next GET START.
                                saveFileDialog1.FileName = "knx_config";
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    Stream myStream = saveFileDialog1.OpenFile();
                                    byte[] b1 = fileb.ToArray();
                                    myStream.Write(b1, 0, b1.Length);
                                    myStream.Close();
                                    SendFileTo.MAPI mapi = new SendFileTo.MAPI();
                                    mapi.AddAttachment(saveFileDialog1.FileName);
                                    mapi.AddRecipientTo("info@vendor.example");
                                    bool retVal = mapi.SendMailPopup("servicemail to garvinor","KNX Config " + versionlabel.Text);
                                    // The next save dialog opens in the folder just used.
                                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
                                }
                            }
                            else if (words[1].Equals("snapshot"))
                            {
                                // Snapshot data is named "snapshot" rather than by a path.
                                // make_snapshot_button_Click requests it, and it is saved as a
                                // .tgz file.
                                saveFileDialog1.FileName = "snapshot.tgz";
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    Stream myStream = saveFileDialog1.OpenFile();
                                    byte[] b1 = fileb.ToArray();
                                    myStream.Write(b1, 0, b1.Length);
                                    myStream.Close();
                                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
                                }
                            }
                            else
                            if (words[1].Equals("/tmp/screenshot.ppm"))
                            {
                                // The three screenshot names match the three requests
                                // screenshot_button_Click can send. Each saves the raw bytes under
                                // a matching default file name.
                                saveFileDialog1.FileName = "screenshot.ppm";
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    Stream myStream = saveFileDialog1.OpenFile();
                                    byte[] b1 = fileb.ToArray();
                                    myStream.Write(b1, 0, b1.Length);
                                    myStream.Close();
                                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
                                }
                            }
                            else
                            if (words[1].Equals("/tmp/screenshot.png"))
                            {
                                saveFileDialog1.FileName = "screenshot.png";
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    Stream myStream = saveFileDialog1.OpenFile();
                                    byte[] b1 = fileb.ToArray();
                                    myStream.Write(b1, 0, b1.Length);
                                    myStream.Close();
                                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
                                }
                            }
                            else
                            if (words[1].Equals("/tmp/screenshot.xwd"))
                            {
                                saveFileDialog1.FileName = "screenshot.xwd";
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    Stream myStream = saveFileDialog1.OpenFile();
                                    byte[] b1 = fileb.ToArray();
                                    myStream.Write(b1, 0, b1.Length);
                                    myStream.Close();
                                    saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
                                }
                            }
                        }
                        else
                        if (words.Length > 4)
                        {
                            if (words[3].Equals("/opt/config/version_history"))
                            {
                                try
                                {
                                    // Bad hex pairs are already skipped inside line_to_data, and
                                    // any other exception is ignored here, so a malformed data
                                    // line adds fewer bytes without stopping the transfer.
                                    line_to_data(words[4]);
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                            else
                            if (words[3].Equals("/opt/config/knx_config"))
                            {
                                try
                                {
                                    line_to_data(words[4]);
                                    // The Troubleshooting tab shows the running count while the
                                    // file arrives.
                                    trouble_received.Text = "Received " + fileb.Count + " Byte";
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                            else if (words[3].Equals("snapshot"))
                            {
                                try
                                {
                                    line_to_data(words[4]);
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                            else
                            if (words[3].Equals("/tmp/screenshot.ppm"))
                            {
                                try
                                {
                                    line_to_data(words[4]);
                                    print_label_status("Received " + fileb.Count + " Byte");
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                            else
                            if (words[3].Equals("/tmp/screenshot.png"))
                            {
                                try
                                {
                                    line_to_data(words[4]);
                                    print_label_status("Received " + fileb.Count + " Byte");
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                            else
                            if (words[3].Equals("/tmp/screenshot.xwd"))
                            {
                                try
                                {
                                    line_to_data(words[4]);
                                    print_label_status("Received " + fileb.Count + " Byte");
                                }
                                catch (Exception e1)
                                {
                                }
                            }
                        }
                        else if (words[1].Equals("/opt/config/version_history"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                        else
                        if (words[1].Equals("/opt/config/knx_config"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                                trouble_received.Text = "Received " + fileb.Count + " Byte";
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                        else if (words[1].Equals("snapshot"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                        else if (words[1].Equals("/tmp/screenshot.ppm"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                                print_label_status("Received " + fileb.Count + " Byte");
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                        else if (words[1].Equals("/tmp/screenshot.png"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                                print_label_status("Received " + fileb.Count + " Byte");
                            }
                            catch (Exception e1)
                            {
                            }
                        }
                        else if (words[1].Equals("/tmp/screenshot.xwd"))
                        {
                            try
                            {
                                line_to_data(words[2]);
                                print_label_status("Received " + fileb.Count + " Byte");
                            }
                            catch (Exception e1)
                            {
                            }
                        }

                    }
                    else if (!st.StartsWith("\r"))
                    {
                        // Lines matching no rule are only written to the console output.
                        Console.WriteLine(st);
                    }
                }
            }
        }
        /// <summary>
        /// Appends the bytes encoded in a hex string to fileb, two characters per byte. "4A0" adds
        /// only 0x4A, because a trailing odd character is ignored. A pair that is not hex, such as
        /// "Z1", is skipped, so fileb can end up shorter than the line implies.
        /// </summary>
        private void line_to_data(string s)
        {
            for (int i = 0; i < (s.Length / 2); i++)
            {
                string sub = s.Substring(i * 2, 2);
                try
                {
                    // AllowHexSpecifier takes bare digits without a "0x" prefix, in either case.
                    fileb.Add(Byte.Parse(sub, System.Globalization.NumberStyles.AllowHexSpecifier));
                }
                catch (Exception e1)
                {
                }
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // An IOException while closing is shown to the user instead of stopping the form
                // from closing.
                if (serialPort1.IsOpen == true)
                    serialPort1.Close();
            }
            catch (System.IO.IOException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the serial port's worker thread. ReadExisting returns whatever has arrived, so a
        /// chunk may hold part of a line or several lines. The text is buffered in RxString in the
        /// order it arrives, and TestRx is run on the UI thread through BeginInvoke because it
        /// touches controls, one call at a time. This thread does not wait for it, so closing the
        /// port from the UI thread cannot hang.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string input = serialPort1.ReadExisting();
            lock (rxlock)
            {
                // Chunks are appended in arrival order, so a line split across two reads is
                // rebuilt before TestRx splits the text.
                RxString += input;
                // Only one TestRx call is queued at a time; later chunks join the buffer it will
                // read.
                if (rxposted)
                    return;
                rxposted = true;
            }
            BeginInvoke((EventHandler)(TestRx));
        }

        /// <summary>
        /// Picks the update path from currentver. 2005 sends "update", and the device then pulls
        /// the built-in resource line by line; 3012 opens the snapshot upload dialog instead; 0 or
        /// 1008 does nothing.
        /// </summary>
        private void update_button_Click(object sender, EventArgs e)
        {
            if (currentver < actver && minver <= currentver)
            {
                txindex = 0;
                serialPort1.Write("update\n");
                print_label_status("Start " + Properties.Resources.update.Length + "Byte");
                // Makes the device's UPDATE:CONT requests read from the built-in resource, not
                // from strm.
                update_from_file = false;
            }
            else
            {
                if (currentver >= actver )
                upload_snapshot_button_Click(sender,e);
            }
        }

        private void scr_upload_button_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg;  *.png";
            // Below 3000 the device takes one screensaver image, always stored as static/scr.jpg
            // whatever its local name. From 3000 several images are queued and keep their own
            // names.
            if (currentver < 3000)
            {
                openFileDialog1.Multiselect = false;
                if (openFileDialog1.ShowDialog() != DialogResult.OK)
                    return;

                openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

                filelist.Clear();

                try
                {
                    strm = openFileDialog1.OpenFile();
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message + "\n\nCannot open " + openFileDialog1.FileName,
                        "Open error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                serialPort1.Write("\n");
                serialPort1.Write("put /opt/images/usr/screensaver/static/scr.jpg\n");
                print_label_status("WRITING");
            }
            else
            {
                openFileDialog1.Multiselect = true;
                // Emptied before the dialog, so cancelling leaves nothing queued for a later
                // PUT:DONE.
                filelist.Clear();  // do not upload deleted files
                if (openFileDialog1.ShowDialog() != DialogResult.OK)
                    return;

                openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

                foreach (string st in openFileDialog1.FileNames)
                {
                    filelist.Add(st);
                }
                upload_files("/opt/images/usr/screensaver/");
            }
        }

        /// <summary>
        /// Sends one chosen file into the folder typed in textBox1. upload_files joins folder and
        /// file name directly, so "/opt/x/" and "a.txt" give "/opt/x/a.txt"; that is why the folder
        /// must end with "/".
        /// </summary>
        private void upload_file_button_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            if (textBox1.Text.Equals(""))
            {
                MessageBox.Show("You must specify the destination folder");
                return;
            }

            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            filelist.Clear();
            filelist.Add(openFileDialog1.FileName);

            string s = textBox1.Text;
            if (!s.EndsWith("/"))
            {
                MessageBox.Show("Folders must end with a \"/\"");
                return;
            }
            upload_files(s);
        }

        /// <summary>
        /// Applies a connection state to the controls. It returns early when the state is
        /// unchanged, so repeated calls are cheap and cannot recurse.
        /// </summary>
        private void set_connection_active(connstate s)
        {
            if (current_constate == s)
                return;
            // The state is stored before the switch. CHOOSE sets comboBox1.SelectedIndex, which
            // re-enters this method through SelectedIndexChanged, and the early return above stops
            // that re-entry.
            current_constate = s;
            switch (s)
            {
                // No usable port is chosen: only the port list can be used.
                case connstate.CHOOSE:
                    connect_button.Enabled = false;
                    comboBox1.Enabled = true;
                    comboBox1.SelectedIndex = 0;
                    update_button.Enabled = false;
                    file_upload_button.Enabled = false;
                    screenshot_button.Enabled = false;
                    tabPage2.Enabled = false;
                    tabPage3.Enabled = false;
                    tabPage4.Enabled = false;
                    tabPage5.Enabled = false;
                    tabPage6.Enabled = false;
                    tabPage7.Enabled = false;
                    tabPage8.Enabled = false;
                    print_label_status("UNCONNECTED ");
                    break;
                // A port is chosen but no device is connected. The lists are emptied because they
                // described the previous device.
                case connstate.IDLE:
                    connect_button.Enabled = true;
                    comboBox1.Enabled = true;
                    update_button.Enabled = false;
                    file_upload_button.Enabled = false;
                    screenshot_button.Enabled = false;
                    tabPage2.Enabled = false;
                    tabPage3.Enabled = false;
                    tabPage4.Enabled = false;
                    tabPage5.Enabled = false;
                    tabPage6.Enabled = false;
                    tabPage7.Enabled = false;
                    tabPage8.Enabled = false;
                    connect_button.Text = "Connect";
                    print_label_status("UNCONNECTED ");
                    screensaverbox.Items.Clear();
                    usericonsbox.Items.Clear();
                    functions_listbox.Items.Clear();
                    languagebox.Items.Clear();
                    break;
                // Version gates: the Slideshow tab only below 3000, Make Snapshot only above 1008,
                // and the KNX_CONFIG option only above 3007.
                case connstate.CONNECTED:
                    connect_button.Enabled = true;
                    comboBox1.Enabled = false;
                    update_button.Enabled = true;
                    file_upload_button.Enabled = true;
                    screenshot_button.Enabled = true;
                    tabPage2.Enabled = true;
                    tabPage3.Enabled = currentver < 3000;
                    tabPage4.Enabled = true;
                    tabPage5.Enabled = true;
                    tabPage6.Enabled = true;
                    tabPage7.Enabled = true;
                    tabPage8.Enabled = true;
                    make_snapshot_button.Enabled = currentver > 1008;
                    knx_config_include.Enabled = currentver > 3007;
                    connect_button.Text = "Disconnect";
                    print_label_status("CONNECTED ");
                    break;
                // While the device is working, everything except the connect button is disabled,
                // so the user can still disconnect. General and About are not disabled by any
                // state in this method.
                case connstate.BUSY:
                    connect_button.Enabled = true;
                    comboBox1.Enabled = false;
                    update_button.Enabled = false;
                    file_upload_button.Enabled = false;
                    screenshot_button.Enabled = false;
                    tabPage2.Enabled = false;
                    tabPage3.Enabled = false;
                    tabPage4.Enabled = false;
                    tabPage5.Enabled = false;
                    tabPage6.Enabled = false;
                    tabPage7.Enabled = false;
                    tabPage8.Enabled = false;
                    print_label_status("BUSY ");
                    break;
            }
        }

        private void connect_button_Click(object sender, EventArgs e)
        {
            // The button text doubles as the connection flag: CONNECTED sets "Disconnect" and IDLE
            // sets "Connect".
            if (connect_button.Text.Equals("Connect"))
            {
                if (serialPort1.IsOpen)
                    serialPort1.Close();
                serialPort1.PortName = comboBox1.SelectedItem.ToString();
                serialPort1.BaudRate = 9600;
                try
                {
                    serialPort1.Open();
                    serialPort1.Handshake = Handshake.None;
                    // Discards anything already waiting in the port before the handshake.
                    serialPort1.ReadExisting();
                }
                catch (Exception e1)
                {
                    // A failed open is only written to the console; the port stays closed, so the
                    // IDLE branch below runs.
                    Console.WriteLine(e1.Message);
                }
            }
            else                
            {
                try
                {
                	serialPort1.Close();
                	serialPort1.Dispose();
                }
                catch (System.IO.IOException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            versionlabel.Text = "";
            fileb.Clear();
            // Starts the handshake: the timer begins counting, a blank line is sent, and the
            // device's OK reply makes TestRx read the version. If no version is parsed before the
            // timer ticks, the port is closed.
            if (serialPort1.IsOpen)
            {
            	ConnectionTimer.Enabled = true;
                serialPort1.ReadExisting();
                try
                {
                    serialPort1.Write("\n"); // wait for response
                }
                catch (System.TimeoutException)
                {
                    // The write timeout set on the port in the designer (10000 ms) ends the
                    // attempt here.
                    set_connection_active(connstate.IDLE);
                    ConnectionTimer.Enabled = false;
                }
            }
            else
            {

                // Covers both a disconnect and a failed open. currentver is reset so the next
                // connection reads the version again.
                set_connection_active(connstate.IDLE);
                comboBox1.Enabled = true;
                currentver = 0;
                ConnectionTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by the static-screensaver and slideshow remove buttons. Below 3000 the clicked
        /// button's Tag holds the path given to rm. From 3000 the selected screensaver entries are
        /// removed instead; the slideshow button does not reach that case, because its tab is
        /// disabled from 3000.
        /// </summary>
        private void delete_button_Click(object sender, EventArgs e)
        {
            if (currentver < 3000)
            {
                Button btnsender = (Button) sender;
                string s = ((string) btnsender.Tag);

                string command = "rm " + s + "\n";
                if (serialPort1.IsOpen)
                {
                    serialPort1.Write(command);
                }
            }
            else
            {
                foreach (string item in screensaverbox.SelectedItems)
                {
                    string command = "rm /opt/images/usr/screensaver/" + item + "\n";
                    if (serialPort1.IsOpen)
                    {
                        try
                        {
                            serialPort1.Write(command);
                        }
                        catch (System.IO.IOException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                // The box is emptied and a new listing requested, and the LS replies refill it
                // with what remains.
                screensaverbox.Items.Clear();
                if (serialPort1.IsOpen)
                    serialPort1.Write("ls /opt/images/usr/screensaver\n");
            }
        }

        private void upload_images_button_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg;  *.png";
            filelist.Clear();    // do not upload deleted files
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            foreach (string st in openFileDialog1.FileNames)
            {
                filelist.Add(st);
            }
            upload_files("/opt/images/usr/screensaver/slideshow/");
        }

        private void upload_icons_button_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "Image files (*.png) | *.png";
            openFileDialog1.Multiselect = true;
            filelist.Clear();    // do not upload deleted files
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            foreach (string st in openFileDialog1.FileNames)
            {
                filelist.Add(st);
            }
            upload_files("/opt/icons/usr/");
        }

        /// <summary>
        /// Starts uploading the first queued file: it opens the file, removes it from the queue and
        /// sends put with the remote path. The device then pulls the data through PUT:CONT, and
        /// PUT:DONE calls this again for the next file. It switches to the General tab, where the
        /// progress label is.
        /// </summary>
        private void upload_files(string dir)
        {
            upload_dir = dir;
            tabControl1.SelectedIndex = 0;
            if (filelist.Count() != 0)
            {
                string sname = Path.GetFileName(filelist.ElementAt(0));
                string s = dir + sname;
                try
                {
                    strm = new FileStream(filelist.ElementAt(0), FileMode.Open, FileAccess.Read);
                    filelist.RemoveAt(0);
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message + "\n\nCannot open " + openFileDialog1.FileName,
                        "Open error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A file that cannot be opened drops the whole queue, so no later file is
                    // sent.
                    filelist.Clear();
                    return;
                }
                serialPort1.Write("\n");
                serialPort1.Write("put " + s + "\n");
                print_label_status("WRITING");
            }
        }

        private void trouble_Click_1(object sender, EventArgs e)
        {
            trouble_received.Text = "Received " + 0 + " Byte";
            // The reply's data lines update trouble_received, and GET DONE saves and attaches the
            // file.
            serialPort1.Write("get /opt/config/knx_config\n");
        }

        private void listfunctionsbutton_Click(object sender, EventArgs e)
        {
            string command = "ls /opt/bin/logic/functions\n";
            // The box is emptied at once; the LS replies fill it again.
            functions_listbox.Items.Clear();
            if (serialPort1.IsOpen)
            {
                serialPort1.Write(command);
            }
        }

        private void uploadfunction_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "LUA-Files(*.txt, *.lua)|*.txt; *.lua";
            filelist.Clear();   //do not upload deleted files
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            foreach (string st in openFileDialog1.FileNames)
            {
                filelist.Add(st);
            }

            upload_files("/opt/bin/logic/functions/");
        }

        /// <summary>
        /// Sends one rm per selected function, then relists. A write error is shown and the loop
        /// goes on with the next item.
        /// </summary>
        private void remove_function_button_Click(object sender, EventArgs e)
        {
            foreach (string item in functions_listbox.SelectedItems)
            {
                string command = "rm /opt/bin/logic/functions/" + item + "\n";
                if (serialPort1.IsOpen)
                {
                    try
                    {
                        serialPort1.Write(command);
                    }
                    catch (System.IO.IOException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            functions_listbox.Items.Clear();
            if (serialPort1.IsOpen)
                serialPort1.Write("ls /opt/bin/logic/functions\n");
        }

        /// <summary>
        /// Opening a list tab refreshes its listing. The Logic tab sends ls without clearing the
        /// box, but the reply's index-0 entry clears it anyway.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((TabControl)sender).SelectedTab.Name.Equals("tabPage5"))  // Logic
            {
                if (serialPort1.IsOpen)
                    serialPort1.Write("ls /opt/bin/logic/functions\n");
            }
            else if (((TabControl)sender).SelectedTab.Name.Equals("tabPage2"))  // Screensaver
                listscrbutton_Click(sender, e);
            else if (((TabControl)sender).SelectedTab.Name.Equals("tabPage4"))  // User Icons
                list_icons_button_Click(sender, e);
            else if (((TabControl)sender).SelectedTab.Name.Equals("tabPage8"))  // Languages
                listlanguagesbutton_Click(sender, e);
        }

        private void make_snapshot_button_Click(object sender, EventArgs e)
        {
            string s = "snapshot";
            // "snapshot+" asks for the snapshot with the KNX configuration included; the checkbox
            // is only enabled above 3007.
            if (knx_config_include.Checked)
                s += "+";


            if (serialPort1.IsOpen)
                serialPort1.Write(s +"\n");
        }

        /// <summary>
        /// Sends a chosen .tgz to the device through the update protocol. The file is opened into
        /// strm, and update_from_file makes UPDATE:CONT read from it instead of the built-in
        /// resource.
        /// </summary>
        private void upload_snapshot_button_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = false;
            openFileDialog1.Filter = "Snapshot/Updates(*.tgz)|*.tgz";
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
            {
                // The filter is reset on both paths so dialogs that set no filter of their own,
                // such as the plain file upload, do not inherit the .tgz filter.
                openFileDialog1.Filter = "";
                return;
            }
            openFileDialog1.Filter = "";

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            try
            {
                strm = openFileDialog1.OpenFile();
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message + "\n\nCannot open " + openFileDialog1.FileName,
                    "Open error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            txindex = 0;
            update_from_file = true;
            serialPort1.Write("update\n");

        }

        private void screenshot_button_Click(object sender, EventArgs e)
        {
        	// Format by version: below 2006 ppm; png below 4000, from 4006 to 4999 and from 5003
        	// to 5999; xwd otherwise. So 4003 asks for xwd and 4010 for png.
        	if(currentver < 2006)
            	serialPort1.Write("get /tmp/screenshot.ppm\n");
        	else if(currentver < 4000 || (currentver>5002 && currentver<6000) || (currentver>4005 && currentver<5000))
            	serialPort1.Write("get /tmp/screenshot.png\n");
        	else
            	serialPort1.Write("get /tmp/screenshot.xwd\n");
            print_label_status("Generating image");
        }

        /// <summary>
        /// The status appears on both the General and the Snapshot tab.
        /// </summary>
        private void print_label_status(string s)
        {
            label2.Text = s;
            label3.Text = s;
        }

        /// <summary>
        /// Each time the list opens, it is rebuilt from the ports present now and reset to the
        /// placeholder, so a port must be chosen again.
        /// </summary>
        private void comboBox1_DropDown_1(object sender, EventArgs e)
        {
            comboBox1.Items.Clear();
            comboBox1.Items.Add("Choose COM-Port");
            foreach (string s in SerialPort.GetPortNames())
            {
                comboBox1.Items.Add(s);
            }

            comboBox1.SelectedIndex = 0;
        }

        private void listlanguagesbutton_Click(object sender, EventArgs e)
        {
            string command = "ls /opt/languages/usr\n";
            languagebox.Items.Clear();
            if (serialPort1.IsOpen)
            {
                serialPort1.Write(command);
            }
        }

        private void uploadlanguagebutton_Click(object sender, EventArgs e)
        {
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "Languagefile(*.txt)|*.txt";
            filelist.Clear(); // do not upload deleted files
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);

            foreach (string st in openFileDialog1.FileNames)
            {
                filelist.Add(st);
            }
            upload_files("/opt/languages/usr/");
        }

        /// <summary>
        /// Same pattern as the other remove handlers: one rm per selected language, then a fresh
        /// listing.
        /// </summary>
        private void removelanguage_Click(object sender, EventArgs e)
        {
            foreach (string item in languagebox.SelectedItems)
            {
                string command = "rm /opt/languages/usr/" + item + "\n";
                if (serialPort1.IsOpen)
                {
                    try
                    {
                        serialPort1.Write(command);
                    }
                    catch (System.IO.IOException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            languagebox.Items.Clear();
            if (serialPort1.IsOpen)
                serialPort1.Write("ls /opt/languages/usr\n");
        }

        private void listscrbutton_Click(object sender, EventArgs e)
        {
            string command = "ls /opt/images/usr/screensaver\n";
            screensaverbox.Items.Clear();
            if (serialPort1.IsOpen)
            {
                serialPort1.Write(command);
            }
        }

        private void list_icons_button_Click(object sender, EventArgs e)
        {
            string command = "ls /opt/icons/usr\n";
            usericonsbox.Items.Clear();
            if (serialPort1.IsOpen)
            {
                serialPort1.Write(command);
            }
        }

        /// <summary>
        /// Same pattern for user icons; the folder is fixed here and does not come from the
        /// button's Tag.
        /// </summary>
        private void remove_icons_Click(object sender, EventArgs e)
        {
            foreach (string item in usericonsbox.SelectedItems)
            {
                string command = "rm /opt/icons/usr/" + item + "\n";
                if (serialPort1.IsOpen)
                {
                    try
                    {
                        serialPort1.Write(command);
                    }
                    catch (System.IO.IOException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            usericonsbox.Items.Clear();
            if (serialPort1.IsOpen)
                serialPort1.Write("ls /opt/icons/usr\n");
        }

        /// <summary>
        /// Fires when no version was parsed within the timer interval (1500 ms in the designer)
        /// after connecting. It drops the connection and returns to port selection, and it stops
        /// itself so it fires once.
        /// </summary>
        private void ConnectionTimer_Tick(object sender, EventArgs e)
        {
        	if(serialPort1.IsOpen == true)
                    serialPort1.Close();
            set_connection_active(connstate.CHOOSE);
			ConnectionTimer.Enabled = false;
        }

        private void RebootButton_Click(object sender, EventArgs e)
        {
        	if (serialPort1.IsOpen)
        	{
            	serialPort1.Write("reboot\n");
        	}
        	// The port is closed even when it was not open, and currentver is reset so a later
        	// connection reads the version again.
        	serialPort1.Close();
            currentver = 0;
            set_connection_active(connstate.CHOOSE);
        }

        /// <summary>
        /// CHOOSE: no port selected; IDLE: port chosen, not connected; CONNECTED: version read;
        /// BUSY: the device reported a START. UNDEF is only the starting value and a reset value,
        /// and set_connection_active has no case for it.
        /// </summary>
        private enum connstate
        {
            CHOOSE,
            IDLE,
            CONNECTED,
            BUSY,
            UNDEF
        }

    }
}
