/*
 * Tests the configurator's start-up and General tab: the port list, connecting and disconnecting,
 * and turning the panel's version text into currentver and enabled controls. They also cover the
 * timeout when a panel never answers, firmware update, file upload checks, screenshot format by
 * version, and reboot. Most tests connect a PanelStandIn and inspect controls through Ui.Run,
 * while the port state and the built-in update image are read by reflection. The last two tests
 * bypass the panel and call the form's parsing methods directly by name.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The configurator's start and its General tab, against the panel stand-in.</summary>
    public class ConfiguratorTests
    {
        /// <summary>
        /// serialPort1 is looked up as a plain object, and its IsOpen property is read by
        /// reflection on the UI thread.
        /// </summary>
        static bool PortOpen(Configurator app)
        {
            return Ui.Run(() =>
            {
                object port = app.Control<object>("serialPort1");
                return (bool)port.GetType().GetProperty("IsOpen").GetValue(port);
            });
        }

        /// <summary>
        /// Reads the non-public static "update" property of the application's Resources class. That
        /// image is what the update button sends on versions that use no file dialog.
        /// </summary>
        static byte[] BuiltInImage()
        {
            return (byte[])typeof(WindowsFormsApplication1.Form1).Assembly
                .GetType("WindowsFormsApplication1.Properties.Resources")
                .GetProperty("update", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .GetValue(null);
        }

        [Fact]
        public void Start_OpensTabsWithPortPlaceholderAndAboutText()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                // The form opens with nine tabs.
                Assert.Equal(9, Ui.Run(() => app.Control<TabControl>("tabControl1").TabCount));
                object[] ports = Ui.Run(() => app.Control<ComboBox>("comboBox1").Items.Cast<object>().ToArray());
                // The first entry is the placeholder text, and the panel's own port is listed
                // after it.
                Assert.Equal("Choose COM-Port", ports[0]);
                Assert.Contains(panel.Port, ports);
                Assert.Contains("TouchIT-V Configurator", app.Text("richTextBox1"));
                // Start-up must not raise a message box; open forms are checked by type name.
                Assert.DoesNotContain(Ui.Run(() => Application.OpenForms.Cast<Form>().ToArray()), f => f.GetType().Name == "MessageBoxForm");
            }
        }

        /// <summary>
        /// At 3.8 (3008) the slideshow tab is disabled but the knx_config option is enabled.
        /// </summary>
        [Fact]
        public void ConnectShowsVersionAndEnablesByVersion_DisconnectReturnsToUnconnected()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Assert.Equal("Version: 3.8", app.Text("versionlabel"));
                Assert.Equal("Disconnect", app.Text("connect_button"));
                Assert.False(Ui.Run(() => app.Control<TabPage>("tabPage3").Enabled));
                Assert.True(Ui.Run(() => app.Control<CheckBox>("knx_config_include").Enabled));

                Ui.Run(() => app.Control<Button>("connect_button").PerformClick());
                Assert.False(PortOpen(app));
                Assert.Equal("Connect", app.Text("connect_button"));
                // The label text carries a trailing space, so the comparison is exact.
                Assert.Equal("UNCONNECTED ", app.Text("label2"));
            }
        }

        /// <summary>
        /// The number is major times 1000 plus minor, e.g. "3.7" gives 3007. A non-numeric minor as
        /// in "2.x" counts as 0, giving 2000. The rows show the slideshow tab on at 1008 and 2000
        /// but off at 3007, snapshots off at 1008, and the knx_config option off even at 3007,
        /// though on at 3008.
        /// </summary>
        [Theory]
        [InlineData("1.8", 1008, true, false, false)]
        [InlineData("2.x", 2000, true, true, false)]
        [InlineData("3.7", 3007, false, true, false)]
        public void VersionText_GivesNumberAndControls(string text, int number, bool slideshow, bool snapshot, bool includeKnxConfig)
        {
            using (PanelStandIn panel = new PanelStandIn(text))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Assert.Equal(number, Ui.Run(() => app.Form.Get<int>("currentver")));
                Assert.Equal(slideshow, Ui.Run(() => app.Control<TabPage>("tabPage3").Enabled));
                Assert.Equal(snapshot, Ui.Run(() => app.Control<Button>("make_snapshot_button").Enabled));
                Assert.Equal(includeKnxConfig, Ui.Run(() => app.Control<CheckBox>("knx_config_include").Enabled));
            }
        }

        /// <summary>
        /// A silent panel never answers the version request. The port opens on connect, and a timer
        /// later closes it and resets the port choice to the placeholder.
        /// </summary>
        [Fact]
        public void NoVersionReply_ClosesPortAfterTimer()
        {
            using (PanelStandIn silent = new PanelStandIn(null, silent: true))
            using (Configurator app = new Configurator())
            {
                Ui.Run(() =>
                {
                    ComboBox ports = app.Control<ComboBox>("comboBox1");
                    ports.SelectedIndex = ports.Items.IndexOf(silent.Port);
                    app.Control<Button>("connect_button").PerformClick();
                });
                // Checked straight after the click, before the timer has fired.
                Assert.True(PortOpen(app));
                Ui.WaitFor(() => !PortOpen(app), 5);
                Assert.Equal(0, Ui.Run(() => app.Control<ComboBox>("comboBox1").SelectedIndex));
                Assert.Equal("UNCONNECTED ", app.Text("label2"));
            }
        }

        /// <summary>
        /// At 2.5 (2005) no dialog is answered: update streams the built-in image to
        /// /tmp/update.tgz. The version is then requested a second time, and the value stays 2005.
        /// </summary>
        [Fact]
        public void Update_StreamsBuiltInImageAndReadsVersionAgain()
        {
            using (PanelStandIn panel = new PanelStandIn("2.5"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                app.Click("update_button");
                Wait.Until(() => File.Exists(panel.Local("/tmp/update.tgz")));
                Assert.Equal(BuiltInImage(), File.ReadAllBytes(panel.Local("/tmp/update.tgz")));
                Wait.Until(() => panel.Commands.Count(c => c == "get /opt/config/version_history") >= 2);
                Ui.WaitFor(() => app.Form.Get<int>("currentver") == 2005);
            }
        }

        /// <summary>
        /// At 2.8 (2008) the update asks for a file and streams it unchanged, ending with label3 at
        /// "READY". At 2.1 (2001) the click sends nothing.
        /// </summary>
        [Fact]
        public void Update_FromFileAbove2007_NothingBelow2002()
        {
            string tgz = Path.Combine(Wait.NewFolder(), "firmware.tgz");
            File.WriteAllBytes(tgz, Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());
            using (PanelStandIn panel = new PanelStandIn("2.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                app.Click("update_button");
                Ui.Answer(app.OpenDialog, tgz);
                Ui.WaitFor(() => app.Text("label3") == "READY");
                Assert.Equal(File.ReadAllBytes(tgz), File.ReadAllBytes(panel.Local("/tmp/update.tgz")));
            }
            using (PanelStandIn panel = new PanelStandIn("2.1"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Ui.Run(() => app.Control<Button>("update_button").PerformClick());
                // A fixed pause, since the absence of a command cannot be polled for.
                Thread.Sleep(500);
                Assert.DoesNotContain("update", panel.Commands);
            }
        }

        [Fact]
        public void UploadFile_StoresFileInFolder()
        {
            string file = Path.Combine(Wait.NewFolder(), "settings.cfg");
            File.WriteAllText(file, "brightness=80\n");
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                // The destination folder must end with "/"; the file is stored there under its own
                // name.
                Ui.Run(() => app.Control<TextBox>("textBox1").Text = "/opt/custom/");
                app.Click("file_upload_button");
                Ui.Answer(app.OpenDialog, file);
                Wait.Until(() => File.Exists(panel.Local("/opt/custom/settings.cfg")));
                app.WaitUntilReady();
                Assert.Equal("brightness=80\n", File.ReadAllText(panel.Local("/opt/custom/settings.cfg")));
            }
        }

        /// <summary>
        /// An empty folder is refused before any dialog opens. A folder without the trailing slash
        /// is refused only after the file is chosen. No put command reaches the panel in either
        /// case.
        /// </summary>
        [Fact]
        public void UploadFile_RefusesEmptyFolderAndFolderWithoutSlash()
        {
            string file = Path.Combine(Wait.NewFolder(), "a.txt");
            File.WriteAllText(file, "a");
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                app.Click("file_upload_button");
                Assert.Equal("You must specify the destination folder", Ui.CloseMessageBox());

                Ui.Run(() => app.Control<TextBox>("textBox1").Text = "/opt/custom");
                app.Click("file_upload_button");
                Ui.Answer(app.OpenDialog, file);
                Assert.Equal("Folders must end with a \"/\"", Ui.CloseMessageBox());
                Thread.Sleep(300);
                Assert.DoesNotContain(panel.Commands, c => c.StartsWith("put"));
            }
        }

        [Fact]
        public void Screenshot_FetchedAndSavedWhereUserSays()
        {
            // 200 arbitrary bytes; length and content prove the fetched screenshot is saved
            // unchanged.
            byte[] image = Enumerable.Range(0, 200).Select(i => (byte)(i * 3)).ToArray();
            string saved = Path.Combine(Wait.NewFolder(), "shot.ppm");
            using (PanelStandIn panel = new PanelStandIn("2.5"))
            using (Configurator app = new Configurator())
            {
                panel.Put("/tmp/screenshot.ppm", image);
                app.Connect(panel);
                app.Click("screenshot_button");
                Ui.Answer(app.SaveDialog, saved);
                Wait.Until(() => File.Exists(saved) && new FileInfo(saved).Length == image.Length);
                Assert.Equal(image, File.ReadAllBytes(saved));
            }
        }

        [Fact]
        public void Screenshot_FormatByVersion()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                // Screenshot extension by version number: ppm at 2005, png at 2006, xwd from 4000
                // to 4005, png at 4006, xwd at 5002, png at 5003, and xwd at 6000.
                var expected = new[] { Tuple.Create(2005, "ppm"), Tuple.Create(2006, "png"), Tuple.Create(4000, "xwd"), Tuple.Create(4005, "xwd"),
                    Tuple.Create(4006, "png"), Tuple.Create(5002, "xwd"), Tuple.Create(5003, "png"), Tuple.Create(6000, "xwd") };
                foreach (var version in expected)
                {
                    // currentver is set directly, so each format is tried without reconnecting.
                    Ui.Run(() => app.Form.Set("currentver", version.Item1));
                    app.Click("screenshot_button");
                    // The save dialog shows the suggested file name, and the matching get command
                    // has already been sent.
                    Ui.WaitFor(() => app.SaveDialog.Get<Form>("form").Visible);
                    Assert.Equal("screenshot." + version.Item2, Ui.Run(() => app.SaveDialog.FileName));
                    Assert.Contains("get /tmp/screenshot." + version.Item2, panel.Commands);
                    Ui.Run(() => app.SaveDialog.Get<Button>("cancelButton").PerformClick());
                    // Waits for the dialog to close so the next click does not meet a still-open
                    // dialog.
                    Ui.WaitFor(() => !app.SaveDialog.Get<Form>("form").Visible);
                }
            }
        }

        [Fact]
        public void Reboot_SendsRebootAndClosesPort_ConnectReadsVersionAgain()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                // Reboot closes the port, resets the port choice to the placeholder, and disables
                // the connect button.
                Ui.Run(() => app.Control<Button>("Rebootbutton").PerformClick());
                Wait.Until(() => panel.Commands.Contains("reboot"));
                Assert.False(PortOpen(app));
                Assert.Equal(0, Ui.Run(() => app.Control<ComboBox>("comboBox1").SelectedIndex));
                Assert.False(Ui.Run(() => app.Control<Button>("connect_button").Enabled));

                app.Connect(panel);
                Assert.Equal("Version: 3.8", app.Text("versionlabel"));
                // Reconnecting reads the version history again, making exactly two reads in total.
                Assert.Equal(2, panel.Commands.Count(c => c == "get /opt/config/version_history"));
            }
        }

        /// <summary>
        /// A reply with START and DONE but no data lines between them leaves currentver at 0.
        /// </summary>
        [Fact]
        public void EmptyVersionReply_LeavesVersionUnread()
        {
            using (Configurator app = new Configurator())
            {
                Ui.Run(() =>
                {
                    app.Form.Set("RxString", "GET:/opt/config/version_history:START\nGET:/opt/config/version_history:DONE\n");
                    app.Form.Call("TestRx", null, EventArgs.Empty);
                });
                Assert.Equal(0, Ui.Run(() => app.Form.Get<int>("currentver")));
            }
        }

        [Fact]
        public void HexLines_OddDigitDroppedAndBadPairSkipped()
        {
            using (Configurator app = new Configurator())
            {
                // Pairs are read in order: "0A" gives 0x0A, "1G" is not hex and is skipped, "3F"
                // gives 0x3F, and the lone trailing "7" is dropped.
                Ui.Run(() => app.Form.Call("line_to_data", "0A1G3F7"));
                Assert.Equal(new byte[] { 0x0A, 0x3F }, Ui.Run(() => app.Form.Get<System.Collections.Generic.List<byte>>("fileb").ToArray()));
            }
        }
    }
}
