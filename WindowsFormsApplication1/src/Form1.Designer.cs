namespace WindowsFormsApplication1
{
    partial class Form1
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.connect_button = new System.Windows.Forms.Button();
            this.update_button = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.scr_upload_button = new System.Windows.Forms.Button();
            this.scr_remove_button = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.file_upload_button = new System.Windows.Forms.Button();
            this.versionlabel = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.Rebootbutton = new System.Windows.Forms.Button();
            this.screenshot_button = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.listscrbutton = new System.Windows.Forms.Button();
            this.screensaverbox = new System.Windows.Forms.ListBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.upload_images_button = new System.Windows.Forms.Button();
            this.remove_slideshow_button = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.usericonsbox = new System.Windows.Forms.ListBox();
            this.list_icons_button = new System.Windows.Forms.Button();
            this.upload_icons_button = new System.Windows.Forms.Button();
            this.remove_icons_button = new System.Windows.Forms.Button();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.functions_listbox = new System.Windows.Forms.ListBox();
            this.remove_function_button = new System.Windows.Forms.Button();
            this.uploadfunction = new System.Windows.Forms.Button();
            this.listfunctionsbutton = new System.Windows.Forms.Button();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.trouble_received = new System.Windows.Forms.Label();
            this.trouble = new System.Windows.Forms.Button();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.knx_config_include = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.upload_snapshot_button = new System.Windows.Forms.Button();
            this.make_snapshot_button = new System.Windows.Forms.Button();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.languagebox = new System.Windows.Forms.ListBox();
            this.removelanguage = new System.Windows.Forms.Button();
            this.uploadlanguagebutton = new System.Windows.Forms.Button();
            this.listlanguagesbutton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.ConnectionTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage8.SuspendLayout();
            this.tabPage9.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new System.Drawing.Point(40, 49);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(160, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.DropDown += new System.EventHandler(this.comboBox1_DropDown_1);
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // connect_button
            // 
            this.connect_button.Location = new System.Drawing.Point(40, 87);
            this.connect_button.Name = "connect_button";
            this.connect_button.Size = new System.Drawing.Size(160, 40);
            this.connect_button.TabIndex = 1;
            this.connect_button.Text = "Connect";
            this.connect_button.UseVisualStyleBackColor = true;
            this.connect_button.Click += new System.EventHandler(this.connect_button_Click);
            // 
            // update_button
            // 
            this.update_button.Location = new System.Drawing.Point(43, 228);
            this.update_button.Name = "update_button";
            this.update_button.Size = new System.Drawing.Size(160, 40);
            this.update_button.TabIndex = 2;
            this.update_button.Text = "Update";
            this.update_button.UseVisualStyleBackColor = true;
            this.update_button.Click += new System.EventHandler(this.update_button_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(40, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Select COM-PORT";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 140);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Not Connected";
            // 
            // serialPort1
            // 
            this.serialPort1.WriteTimeout = 10000;
            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
            // 
            // scr_upload_button
            // 
            this.scr_upload_button.Location = new System.Drawing.Point(40, 96);
            this.scr_upload_button.Name = "scr_upload_button";
            this.scr_upload_button.Size = new System.Drawing.Size(160, 40);
            this.scr_upload_button.TabIndex = 5;
            this.scr_upload_button.Text = "Upload Screensaver Images";
            this.scr_upload_button.UseVisualStyleBackColor = true;
            this.scr_upload_button.Click += new System.EventHandler(this.scr_upload_button_Click);
            // 
            // scr_remove_button
            // 
            this.scr_remove_button.Location = new System.Drawing.Point(40, 142);
            this.scr_remove_button.Name = "scr_remove_button";
            this.scr_remove_button.Size = new System.Drawing.Size(160, 40);
            this.scr_remove_button.TabIndex = 6;
            this.scr_remove_button.Tag = "/opt/images/usr/screensaver/static/scr.jpg";
            this.scr_remove_button.Text = "Remove Screensaver Images";
            this.scr_remove_button.UseVisualStyleBackColor = true;
            this.scr_remove_button.Click += new System.EventHandler(this.delete_button_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(300, 50);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(205, 20);
            this.textBox1.TabIndex = 7;
            // 
            // file_upload_button
            // 
            this.file_upload_button.Location = new System.Drawing.Point(320, 87);
            this.file_upload_button.Name = "file_upload_button";
            this.file_upload_button.Size = new System.Drawing.Size(160, 40);
            this.file_upload_button.TabIndex = 8;
            this.file_upload_button.Text = "Upload file";
            this.file_upload_button.UseVisualStyleBackColor = true;
            this.file_upload_button.Click += new System.EventHandler(this.upload_file_button_Click);
            // 
            // versionlabel
            // 
            this.versionlabel.AutoSize = true;
            this.versionlabel.Location = new System.Drawing.Point(178, 20);
            this.versionlabel.Name = "versionlabel";
            this.versionlabel.Size = new System.Drawing.Size(42, 13);
            this.versionlabel.TabIndex = 9;
            this.versionlabel.Text = "Version";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Controls.Add(this.tabPage7);
            this.tabControl1.Controls.Add(this.tabPage8);
            this.tabControl1.Controls.Add(this.tabPage9);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(649, 330);
            this.tabControl1.TabIndex = 10;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.Rebootbutton);
            this.tabPage1.Controls.Add(this.screenshot_button);
            this.tabPage1.Controls.Add(this.versionlabel);
            this.tabPage1.Controls.Add(this.comboBox1);
            this.tabPage1.Controls.Add(this.connect_button);
            this.tabPage1.Controls.Add(this.textBox1);
            this.tabPage1.Controls.Add(this.file_upload_button);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.update_button);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(641, 304);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // Rebootbutton
            // 
            this.Rebootbutton.Location = new System.Drawing.Point(320, 228);
            this.Rebootbutton.Name = "Rebootbutton";
            this.Rebootbutton.Size = new System.Drawing.Size(160, 40);
            this.Rebootbutton.TabIndex = 11;
            this.Rebootbutton.Text = "Reboot Device";
            this.Rebootbutton.UseVisualStyleBackColor = true;
            this.Rebootbutton.Click += new System.EventHandler(this.RebootButton_Click);
            // 
            // screenshot_button
            // 
            this.screenshot_button.Location = new System.Drawing.Point(320, 140);
            this.screenshot_button.Name = "screenshot_button";
            this.screenshot_button.Size = new System.Drawing.Size(160, 40);
            this.screenshot_button.TabIndex = 10;
            this.screenshot_button.Text = "Screenshot";
            this.screenshot_button.UseVisualStyleBackColor = true;
            this.screenshot_button.Click += new System.EventHandler(this.screenshot_button_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.listscrbutton);
            this.tabPage2.Controls.Add(this.screensaverbox);
            this.tabPage2.Controls.Add(this.scr_upload_button);
            this.tabPage2.Controls.Add(this.scr_remove_button);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(641, 304);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Screensaver";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // listscrbutton
            // 
            this.listscrbutton.Location = new System.Drawing.Point(40, 50);
            this.listscrbutton.Name = "listscrbutton";
            this.listscrbutton.Size = new System.Drawing.Size(160, 40);
            this.listscrbutton.TabIndex = 19;
            this.listscrbutton.Text = "List Screensaver Images";
            this.listscrbutton.UseVisualStyleBackColor = true;
            this.listscrbutton.Click += new System.EventHandler(this.listscrbutton_Click);
            // 
            // screensaverbox
            // 
            this.screensaverbox.FormattingEnabled = true;
            this.screensaverbox.Location = new System.Drawing.Point(260, 20);
            this.screensaverbox.Name = "screensaverbox";
            this.screensaverbox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.screensaverbox.Size = new System.Drawing.Size(270, 264);
            this.screensaverbox.TabIndex = 18;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.upload_images_button);
            this.tabPage3.Controls.Add(this.remove_slideshow_button);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(641, 304);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Slideshow";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // upload_images_button
            // 
            this.upload_images_button.Location = new System.Drawing.Point(40, 48);
            this.upload_images_button.Name = "upload_images_button";
            this.upload_images_button.Size = new System.Drawing.Size(160, 40);
            this.upload_images_button.TabIndex = 7;
            this.upload_images_button.Text = "Upload Images\r\n";
            this.upload_images_button.UseVisualStyleBackColor = true;
            this.upload_images_button.Click += new System.EventHandler(this.upload_images_button_Click);
            // 
            // remove_slideshow_button
            // 
            this.remove_slideshow_button.Location = new System.Drawing.Point(40, 94);
            this.remove_slideshow_button.Name = "remove_slideshow_button";
            this.remove_slideshow_button.Size = new System.Drawing.Size(160, 40);
            this.remove_slideshow_button.TabIndex = 8;
            this.remove_slideshow_button.Tag = "/opt/images/usr/screensaver/slideshow/*";
            this.remove_slideshow_button.Text = "Remove Slideshow Images";
            this.remove_slideshow_button.UseVisualStyleBackColor = true;
            this.remove_slideshow_button.Click += new System.EventHandler(this.delete_button_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.usericonsbox);
            this.tabPage4.Controls.Add(this.list_icons_button);
            this.tabPage4.Controls.Add(this.upload_icons_button);
            this.tabPage4.Controls.Add(this.remove_icons_button);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(641, 304);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "User Icons";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // usericonsbox
            // 
            this.usericonsbox.FormattingEnabled = true;
            this.usericonsbox.Location = new System.Drawing.Point(260, 20);
            this.usericonsbox.Name = "usericonsbox";
            this.usericonsbox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.usericonsbox.Size = new System.Drawing.Size(270, 264);
            this.usericonsbox.TabIndex = 21;
            // 
            // list_icons_button
            // 
            this.list_icons_button.Location = new System.Drawing.Point(40, 50);
            this.list_icons_button.Name = "list_icons_button";
            this.list_icons_button.Size = new System.Drawing.Size(160, 40);
            this.list_icons_button.TabIndex = 20;
            this.list_icons_button.Text = "List User Icons";
            this.list_icons_button.UseVisualStyleBackColor = true;
            this.list_icons_button.Click += new System.EventHandler(this.list_icons_button_Click);
            // 
            // upload_icons_button
            // 
            this.upload_icons_button.Location = new System.Drawing.Point(40, 96);
            this.upload_icons_button.Name = "upload_icons_button";
            this.upload_icons_button.Size = new System.Drawing.Size(160, 40);
            this.upload_icons_button.TabIndex = 9;
            this.upload_icons_button.Text = "Upload Icons";
            this.upload_icons_button.UseVisualStyleBackColor = true;
            this.upload_icons_button.Click += new System.EventHandler(this.upload_icons_button_Click);
            // 
            // remove_icons_button
            // 
            this.remove_icons_button.Location = new System.Drawing.Point(40, 142);
            this.remove_icons_button.Name = "remove_icons_button";
            this.remove_icons_button.Size = new System.Drawing.Size(160, 40);
            this.remove_icons_button.TabIndex = 10;
            this.remove_icons_button.Tag = "/opt/icons/usr/*";
            this.remove_icons_button.Text = "Remove Icons";
            this.remove_icons_button.UseVisualStyleBackColor = true;
            this.remove_icons_button.Click += new System.EventHandler(this.remove_icons_Click);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.functions_listbox);
            this.tabPage5.Controls.Add(this.remove_function_button);
            this.tabPage5.Controls.Add(this.uploadfunction);
            this.tabPage5.Controls.Add(this.listfunctionsbutton);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(641, 304);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Logic";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // functions_listbox
            // 
            this.functions_listbox.FormattingEnabled = true;
            this.functions_listbox.Location = new System.Drawing.Point(260, 20);
            this.functions_listbox.Name = "functions_listbox";
            this.functions_listbox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.functions_listbox.Size = new System.Drawing.Size(270, 264);
            this.functions_listbox.TabIndex = 13;
            // 
            // remove_function_button
            // 
            this.remove_function_button.Location = new System.Drawing.Point(40, 142);
            this.remove_function_button.Name = "remove_function_button";
            this.remove_function_button.Size = new System.Drawing.Size(160, 40);
            this.remove_function_button.TabIndex = 12;
            this.remove_function_button.Text = "Remove Functions";
            this.remove_function_button.UseVisualStyleBackColor = true;
            this.remove_function_button.Click += new System.EventHandler(this.remove_function_button_Click);
            // 
            // uploadfunction
            // 
            this.uploadfunction.Location = new System.Drawing.Point(40, 96);
            this.uploadfunction.Name = "uploadfunction";
            this.uploadfunction.Size = new System.Drawing.Size(160, 40);
            this.uploadfunction.TabIndex = 11;
            this.uploadfunction.Text = "Upload Function";
            this.uploadfunction.UseVisualStyleBackColor = true;
            this.uploadfunction.Click += new System.EventHandler(this.uploadfunction_Click);
            // 
            // listfunctionsbutton
            // 
            this.listfunctionsbutton.Location = new System.Drawing.Point(40, 50);
            this.listfunctionsbutton.Name = "listfunctionsbutton";
            this.listfunctionsbutton.Size = new System.Drawing.Size(160, 40);
            this.listfunctionsbutton.TabIndex = 10;
            this.listfunctionsbutton.Text = "List Functions";
            this.listfunctionsbutton.UseVisualStyleBackColor = true;
            this.listfunctionsbutton.Click += new System.EventHandler(this.listfunctionsbutton_Click);
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.trouble_received);
            this.tabPage6.Controls.Add(this.trouble);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(641, 304);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Troubleshooting";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // trouble_received
            // 
            this.trouble_received.AutoSize = true;
            this.trouble_received.Location = new System.Drawing.Point(40, 100);
            this.trouble_received.Name = "trouble_received";
            this.trouble_received.Size = new System.Drawing.Size(65, 13);
            this.trouble_received.TabIndex = 1;
            this.trouble_received.Text = "Received: 0";
            // 
            // trouble
            // 
            this.trouble.Location = new System.Drawing.Point(40, 50);
            this.trouble.Name = "trouble";
            this.trouble.Size = new System.Drawing.Size(160, 40);
            this.trouble.TabIndex = 0;
            this.trouble.Text = "Download and Mail Information";
            this.trouble.UseVisualStyleBackColor = true;
            this.trouble.Click += new System.EventHandler(this.trouble_Click_1);
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.knx_config_include);
            this.tabPage7.Controls.Add(this.label3);
            this.tabPage7.Controls.Add(this.upload_snapshot_button);
            this.tabPage7.Controls.Add(this.make_snapshot_button);
            this.tabPage7.Location = new System.Drawing.Point(4, 22);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Size = new System.Drawing.Size(641, 304);
            this.tabPage7.TabIndex = 6;
            this.tabPage7.Text = "Snapshot";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // knx_config_include
            // 
            this.knx_config_include.AutoSize = true;
            this.knx_config_include.Location = new System.Drawing.Point(245, 50);
            this.knx_config_include.Name = "knx_config_include";
            this.knx_config_include.Size = new System.Drawing.Size(132, 17);
            this.knx_config_include.TabIndex = 14;
            this.knx_config_include.Text = "Include KNX_CONFIG";
            this.knx_config_include.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(37, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Not Connected";
            // 
            // upload_snapshot_button
            // 
            this.upload_snapshot_button.Location = new System.Drawing.Point(40, 96);
            this.upload_snapshot_button.Name = "upload_snapshot_button";
            this.upload_snapshot_button.Size = new System.Drawing.Size(160, 40);
            this.upload_snapshot_button.TabIndex = 12;
            this.upload_snapshot_button.Text = "Upload Snapshot";
            this.upload_snapshot_button.UseVisualStyleBackColor = true;
            this.upload_snapshot_button.Click += new System.EventHandler(this.upload_snapshot_button_Click);
            // 
            // make_snapshot_button
            // 
            this.make_snapshot_button.Location = new System.Drawing.Point(40, 50);
            this.make_snapshot_button.Name = "make_snapshot_button";
            this.make_snapshot_button.Size = new System.Drawing.Size(160, 40);
            this.make_snapshot_button.TabIndex = 11;
            this.make_snapshot_button.Text = "Make Snapshot";
            this.make_snapshot_button.UseVisualStyleBackColor = true;
            this.make_snapshot_button.Click += new System.EventHandler(this.make_snapshot_button_Click);
            // 
            // tabPage8
            // 
            this.tabPage8.Controls.Add(this.languagebox);
            this.tabPage8.Controls.Add(this.removelanguage);
            this.tabPage8.Controls.Add(this.uploadlanguagebutton);
            this.tabPage8.Controls.Add(this.listlanguagesbutton);
            this.tabPage8.Controls.Add(this.label4);
            this.tabPage8.Location = new System.Drawing.Point(4, 22);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage8.Size = new System.Drawing.Size(641, 304);
            this.tabPage8.TabIndex = 7;
            this.tabPage8.Text = "Languages";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // languagebox
            // 
            this.languagebox.FormattingEnabled = true;
            this.languagebox.Location = new System.Drawing.Point(260, 20);
            this.languagebox.Name = "languagebox";
            this.languagebox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.languagebox.Size = new System.Drawing.Size(270, 264);
            this.languagebox.TabIndex = 17;
            // 
            // removelanguage
            // 
            this.removelanguage.Location = new System.Drawing.Point(40, 142);
            this.removelanguage.Name = "removelanguage";
            this.removelanguage.Size = new System.Drawing.Size(160, 40);
            this.removelanguage.TabIndex = 16;
            this.removelanguage.Text = "Remove Language";
            this.removelanguage.UseVisualStyleBackColor = true;
            this.removelanguage.Click += new System.EventHandler(this.removelanguage_Click);
            // 
            // uploadlanguagebutton
            // 
            this.uploadlanguagebutton.Location = new System.Drawing.Point(40, 96);
            this.uploadlanguagebutton.Name = "uploadlanguagebutton";
            this.uploadlanguagebutton.Size = new System.Drawing.Size(160, 40);
            this.uploadlanguagebutton.TabIndex = 15;
            this.uploadlanguagebutton.Text = "Upload Language";
            this.uploadlanguagebutton.UseVisualStyleBackColor = true;
            this.uploadlanguagebutton.Click += new System.EventHandler(this.uploadlanguagebutton_Click);
            // 
            // listlanguagesbutton
            // 
            this.listlanguagesbutton.Location = new System.Drawing.Point(40, 50);
            this.listlanguagesbutton.Name = "listlanguagesbutton";
            this.listlanguagesbutton.Size = new System.Drawing.Size(160, 40);
            this.listlanguagesbutton.TabIndex = 14;
            this.listlanguagesbutton.Text = "List Languages";
            this.listlanguagesbutton.UseVisualStyleBackColor = true;
            this.listlanguagesbutton.Click += new System.EventHandler(this.listlanguagesbutton_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 23);
            this.label4.TabIndex = 0;
            // 
            // tabPage9
            // 
            this.tabPage9.Controls.Add(this.richTextBox1);
            this.tabPage9.Location = new System.Drawing.Point(4, 22);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage9.Size = new System.Drawing.Size(641, 304);
            this.tabPage9.TabIndex = 8;
            this.tabPage9.Text = "About";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Enabled = false;
            this.richTextBox1.Location = new System.Drawing.Point(8, 6);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(625, 290);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ConnectionTimer
            // 
            this.ConnectionTimer.Interval = 1500;
            this.ConnectionTimer.Tick += new System.EventHandler(this.ConnectionTimer_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(649, 330);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "TouchIT-V Configurator";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            this.tabPage7.PerformLayout();
            this.tabPage8.ResumeLayout(false);
            this.tabPage9.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button connect_button;
        private System.Windows.Forms.Button update_button;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Button scr_upload_button;
        private System.Windows.Forms.Button scr_remove_button;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button file_upload_button;
        private System.Windows.Forms.Label versionlabel;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Button upload_images_button;
        private System.Windows.Forms.Button remove_slideshow_button;
        private System.Windows.Forms.Button upload_icons_button;
        private System.Windows.Forms.Button remove_icons_button;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Button trouble;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Label trouble_received;
        private System.Windows.Forms.Button remove_function_button;
        private System.Windows.Forms.Button uploadfunction;
        private System.Windows.Forms.Button listfunctionsbutton;
        private System.Windows.Forms.ListBox functions_listbox;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Button upload_snapshot_button;
        private System.Windows.Forms.Button make_snapshot_button;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button screenshot_button;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox knx_config_include;
        private System.Windows.Forms.ListBox languagebox;
        private System.Windows.Forms.Button removelanguage;
        private System.Windows.Forms.Button uploadlanguagebutton;
        private System.Windows.Forms.Button listlanguagesbutton;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Button listscrbutton;
        private System.Windows.Forms.ListBox screensaverbox;
        private System.Windows.Forms.Button list_icons_button;
        private System.Windows.Forms.ListBox usericonsbox;
        private System.Windows.Forms.Timer ConnectionTimer;
        private System.Windows.Forms.Button Rebootbutton;
    }
}
