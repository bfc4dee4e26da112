/*
 * Drives the configurator's screensaver, slideshow, icon, logic, troubleshooting, snapshot and
 * language tabs through a Configurator object, and checks results as local files behind a
 * PanelStandIn's panel paths. Each test connects at a version text, clicks a tab's button, and
 * answers the open or save dialog, often with files made by Files. It then polls the file system
 * with Wait.Until and the list boxes with Ui.WaitFor, because transfers and listings finish after
 * the click returns. After each upload it calls app.WaitUntilReady before the next click. The last
 * two tests use no panel. They write the form's members by name and call its methods directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The configurator's other tabs, against the panel stand-in.</summary>
    public class ConfiguratorTabsTests
    {
        /// <summary>Makes local files holding their own names; gives the dialog text choosing them all.</summary>
        static string Files(params string[] names)
        {
            // Each file's text is "content of " plus its own name, which is exactly what Holds
            // compares against later.
            string dir = Wait.NewFolder();
            foreach (string name in names)
                File.WriteAllText(Path.Combine(dir, name), "content of " + name);
            // Gives the quoted, space-separated text a multi-select file dialog accepts. For
            // example, Files("a.jpg", "b.png") yields "\"<dir>\\a.jpg\" \"<dir>\\b.png\"".
            return string.Join(" ", names.Select(n => "\"" + Path.Combine(dir, n) + "\""));
        }

        /// <summary>
        /// True only when the panel path maps to an existing local file holding the text Files
        /// wrote for name, so it checks both placement and unchanged content. A missing file gives
        /// false rather than an exception, which lets the method serve as a polling condition.
        /// </summary>
        static bool Holds(PanelStandIn panel, string panelPath, string name)
        {
            string file = panel.Local(panelPath);
            return File.Exists(file) && File.ReadAllText(file) == "content of " + name;
        }

        /// <summary>Selects as a mouse does: the press moves focus to the list box first.</summary>
        static void Select(Configurator app, string listBox, string item)
        {
            // The listing arrives asynchronously, so the item must be present before it can be
            // selected.
            Ui.WaitFor(() => app.Control<ListBox>(listBox).Items.Contains(item));
            // WinForms controls may only be touched on their UI thread, so the focus change and
            // the selection run there together.
            Ui.Run(() =>
            {
                app.Control<ListBox>(listBox).Focus();
                app.Control<ListBox>(listBox).SelectedItem = item;
            });
        }

        /// <summary>
        /// Selecting the page first mirrors a user, who can only reach the button while its page is
        /// shown.
        /// </summary>
        static void Click(Configurator app, string tabPage, string button)
        {
            app.SelectTab(tabPage);
            app.Click(button);
        }

        /// <summary>
        /// Version text "2.5" gives 2005, below 3000. The single chosen image is stored as
        /// static/scr.jpg whatever its own name is, and the remove button deletes that fixed path
        /// without any selection.
        /// </summary>
        [Fact]
        public void Screensaver_Below3000_OneImageAsScrJpg_RemovedByButtonPath()
        {
            using (PanelStandIn panel = new PanelStandIn("2.5"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Click(app, "tabPage2", "scr_upload_button");
                Ui.Answer(app.OpenDialog, Files("holiday.png"));
                // The stored name differs from the uploaded one, so only the content ties scr.jpg
                // to holiday.png.
                Wait.Until(() => Holds(panel, "/opt/images/usr/screensaver/static/scr.jpg", "holiday.png"));
                // Waits for the upload to finish so the remove click does not arrive mid-transfer.
                app.WaitUntilReady();

                Click(app, "tabPage2", "scr_remove_button");
                Wait.Until(() => !File.Exists(panel.Local("/opt/images/usr/screensaver/static/scr.jpg")));
            }
        }

        /// <summary>
        /// Version "3.8" gives 3008, at or above 3000. Here each image keeps its own name in the
        /// screensaver folder, and removal acts on the item chosen in the list box.
        /// </summary>
        [Fact]
        public void Screensaver_From3000_SeveralKeepNames_RemovedBySelection()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Click(app, "tabPage2", "scr_upload_button");
                Ui.Answer(app.OpenDialog, Files("a.jpg", "b.png"));
                Wait.Until(() => Holds(panel, "/opt/images/usr/screensaver/a.jpg", "a.jpg") && Holds(panel, "/opt/images/usr/screensaver/b.png", "b.png"));
                app.WaitUntilReady();

                // Listing first fills screensaverbox; without it there is nothing to select.
                Click(app, "tabPage2", "listscrbutton");
                Select(app, "screensaverbox", "a.jpg");
                Click(app, "tabPage2", "scr_remove_button");
                Wait.Until(() => !File.Exists(panel.Local("/opt/images/usr/screensaver/a.jpg")));
                // After the removal the box must be refreshed to exactly the remaining file, not
                // just have the panel file deleted.
                Ui.WaitFor(() => app.Control<ListBox>("screensaverbox").Items.Cast<string>().SequenceEqual(new[] { "b.png" }));
            }
        }

        /// <summary>
        /// Runs at 2.5, since the slideshow tab is disabled at 3007 and 3008 in the general tests.
        /// The remove button here takes no selection and empties the whole folder.
        /// </summary>
        [Fact]
        public void Slideshow_UploadsImagesAndRemovesThemAll()
        {
            using (PanelStandIn panel = new PanelStandIn("2.5"))
            using (Configurator app = new Configurator())
            {
                app.Connect(panel);
                Click(app, "tabPage3", "upload_images_button");
                Ui.Answer(app.OpenDialog, Files("one.jpg", "two.jpg"));
                Wait.Until(() => Holds(panel, "/opt/images/usr/screensaver/slideshow/one.jpg", "one.jpg") && Holds(panel, "/opt/images/usr/screensaver/slideshow/two.jpg", "two.jpg"));
                app.WaitUntilReady();

                Click(app, "tabPage3", "remove_slideshow_button");
                // Only files are counted, so the condition holds while the folder itself still
                // exists and is empty.
                Wait.Until(() => Directory.GetFiles(panel.Local("/opt/images/usr/screensaver/slideshow")).Length == 0);
            }
        }

        /// <summary>
        /// At 3.8, an icon already on the panel appears as soon as the tab is entered, without
        /// pressing the list button.
        /// </summary>
        [Fact]
        public void UserIcons_ListUploadRemove()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                // Seeded before connecting, so the file is already there when entering the tab
                // triggers the listing.
                panel.Put("/opt/icons/usr/old.png", new byte[] { 1 });
                app.Connect(panel);
                app.SelectTab("tabPage4");
                Ui.WaitFor(() => app.Items("usericonsbox").SequenceEqual(new[] { "old.png" }));
                Click(app, "tabPage4", "upload_icons_button");
                Ui.Answer(app.OpenDialog, Files("lamp.png"));
                Wait.Until(() => Holds(panel, "/opt/icons/usr/lamp.png", "lamp.png"));
                app.WaitUntilReady();

                // Relisting picks up lamp.png, so the box after removal can be checked to hold
                // only the new icon.
                Click(app, "tabPage4", "list_icons_button");
                Select(app, "usericonsbox", "old.png");
                Click(app, "tabPage4", "remove_icons_button");
                Wait.Until(() => !File.Exists(panel.Local("/opt/icons/usr/old.png")));
                Ui.WaitFor(() => app.Control<ListBox>("usericonsbox").Items.Cast<string>().SequenceEqual(new[] { "lamp.png" }));
            }
        }

        /// <summary>
        /// A tst.lua on the panel is never shown in the functions list, while other files in that
        /// folder are.
        /// </summary>
        [Fact]
        public void Logic_ListedOnEnteringWithoutTstLua_UploadRemove()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                panel.Put("/opt/bin/logic/functions/tst.lua", new byte[] { 1 });
                panel.Put("/opt/bin/logic/functions/heating.lua", new byte[] { 1 });
                app.Connect(panel);
                app.SelectTab("tabPage5");
                // Entering the tab lists the folder by itself. Of the two seeded files only
                // heating.lua appears, because tst.lua is hidden.
                Ui.WaitFor(() => app.Control<ListBox>("functions_listbox").Items.Cast<string>().SequenceEqual(new[] { "heating.lua" }));

                Click(app, "tabPage5", "uploadfunction");
                // notes.txt is uploaded next to light.lua, showing that the upload does not filter
                // by extension.
                Ui.Answer(app.OpenDialog, Files("light.lua", "notes.txt"));
                Wait.Until(() => Holds(panel, "/opt/bin/logic/functions/light.lua", "light.lua") && Holds(panel, "/opt/bin/logic/functions/notes.txt", "notes.txt"));
                app.WaitUntilReady();

                Click(app, "tabPage5", "listfunctionsbutton");
                Select(app, "functions_listbox", "heating.lua");
                Click(app, "tabPage5", "remove_function_button");
                Wait.Until(() => !File.Exists(panel.Local("/opt/bin/logic/functions/heating.lua")));
                // The refreshed list keeps upload order: light.lua, then notes.txt.
                Ui.WaitFor(() => app.Control<ListBox>("functions_listbox").Items.Cast<string>().SequenceEqual(new[] { "light.lua", "notes.txt" }));
            }
        }

        [Fact]
        public void Troubleshooting_DownloadsKnxConfig_SavesAndHandsToMail()
        {
            // 70 bytes counting down from 255. The count reappears in the "Received 70 Byte" label
            // below.
            byte[] config = Enumerable.Range(0, 70).Select(i => (byte)(255 - i)).ToArray();
            string saved = Path.Combine(Wait.NewFolder(), "knx_config");
            // Set one second early so a mail file written in the same second as the test start
            // still passes the >= comparison on LastWriteTime.
            DateTime start = DateTime.Now.AddSeconds(-1);
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                panel.Put("/opt/config/knx_config", config);
                app.Connect(panel);
                Click(app, "tabPage6", "trouble");
                Ui.Answer(app.SaveDialog, saved);
                // Waits for the full length so the bytes are not compared while the file is still
                // being written.
                Wait.Until(() => File.Exists(saved) && new FileInfo(saved).Length == config.Length);
                Assert.Equal(config, File.ReadAllBytes(saved));
                Assert.Equal("Received 70 Byte", app.Text("trouble_received"));

                string mail = null;
                // Takes the first mail-*.txt in the temp folder written since start. That is the
                // file the app handed on for mailing.
                Wait.Until(() => (mail = new DirectoryInfo(Path.GetTempPath()).GetFiles("mail-*.txt")
                    .Where(f => f.LastWriteTime >= start).Select(f => f.FullName).FirstOrDefault()) != null);
                string[] lines = File.ReadAllLines(mail);
                Assert.Equal("To: info@vendor.example", lines[0]);
                Assert.Equal("Subject: servicemail to garvinor", lines[1]);
                // The attachment is the very file just saved through the save dialog.
                Assert.Equal("Attachments: " + saved, lines[2]);
                Assert.Equal("KNX Config Version: 3.8", lines[4]);
            }
        }

        /// <summary>
        /// Lists the entries of a gzip tar archive with "tar tzf". Entries come back as tar prints
        /// them, without a leading slash, hence the "opt/config/..." forms in the asserts.
        /// </summary>
        static string[] ArchiveEntries(string tgz)
        {
            Process tar = Process.Start(new ProcessStartInfo("tar", "tzf " + tgz) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reads all output before WaitForExit, because a child blocked on a full output pipe
            // would otherwise never exit. Empty pieces from the trailing newline are dropped.
            string[] entries = tar.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            tar.WaitForExit();
            return entries;
        }

        [Fact]
        public void Snapshot_MakeWithAndWithoutKnxConfig_UploadStreamsThroughUpdate()
        {
            string dir = Wait.NewFolder();
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                panel.Put("/opt/config/knx_config", new byte[] { 7, 8, 9 });
                app.Connect(panel);
                app.SelectTab("tabPage7");
                // The checkbox decides whether knx_config goes into the archive. It is set on the
                // UI thread before the click.
                Ui.Run(() => app.Control<CheckBox>("knx_config_include").Checked = true);
                Click(app, "tabPage7", "make_snapshot_button");
                Ui.Answer(app.SaveDialog, Path.Combine(dir, "with.tgz"));
                Wait.Until(() => File.Exists(Path.Combine(dir, "with.tgz")));
                // With the box checked, the panel receives the "snapshot+" command.
                Assert.Contains("snapshot+", panel.Commands);
                Assert.Contains("opt/config/knx_config", ArchiveEntries(Path.Combine(dir, "with.tgz")));

                // Unchecked, the archive still holds version_history but not knx_config.
                Ui.Run(() => app.Control<CheckBox>("knx_config_include").Checked = false);
                Click(app, "tabPage7", "make_snapshot_button");
                Ui.Answer(app.SaveDialog, Path.Combine(dir, "without.tgz"));
                Wait.Until(() => File.Exists(Path.Combine(dir, "without.tgz")));
                string[] entries = ArchiveEntries(Path.Combine(dir, "without.tgz"));
                Assert.Contains("opt/config/version_history", entries);
                Assert.DoesNotContain("opt/config/knx_config", entries);

                // Uploading a snapshot streams the chosen archive into /tmp/update.tgz unchanged.
                Click(app, "tabPage7", "upload_snapshot_button");
                Ui.Answer(app.OpenDialog, Path.Combine(dir, "with.tgz"));
                // Waits for matching length first, so the byte comparison does not read a partial
                // file.
                Wait.Until(() => File.Exists(panel.Local("/tmp/update.tgz")) && new FileInfo(panel.Local("/tmp/update.tgz")).Length == new FileInfo(Path.Combine(dir, "with.tgz")).Length);
                Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "with.tgz")), File.ReadAllBytes(panel.Local("/tmp/update.tgz")));
                app.WaitUntilReady();

                // An empty archive is still sent and leaves a zero-length /tmp/update.tgz.
                File.WriteAllBytes(Path.Combine(dir, "empty.tgz"), new byte[0]);
                Click(app, "tabPage7", "upload_snapshot_button");
                Ui.Answer(app.OpenDialog, Path.Combine(dir, "empty.tgz"));
                Wait.Until(() => new FileInfo(panel.Local("/tmp/update.tgz")).Length == 0);
                // A language listing afterwards shows the connection still answers after an empty
                // transfer.
                panel.Put("/opt/languages/usr/en.txt", new byte[] { 1 });
                Click(app, "tabPage8", "listlanguagesbutton");
                Ui.WaitFor(() => app.Items("languagebox").SequenceEqual(new[] { "en.txt" }));
            }
        }

        [Fact]
        public void Languages_ListUploadRemove()
        {
            using (PanelStandIn panel = new PanelStandIn("3.8"))
            using (Configurator app = new Configurator())
            {
                panel.Put("/opt/languages/usr/fr.txt", new byte[] { 1 });
                app.Connect(panel);
                Click(app, "tabPage8", "uploadlanguagebutton");
                Ui.Answer(app.OpenDialog, Files("de.txt"));
                Wait.Until(() => Holds(panel, "/opt/languages/usr/de.txt", "de.txt"));
                app.WaitUntilReady();

                Click(app, "tabPage8", "listlanguagesbutton");
                Select(app, "languagebox", "fr.txt");
                Click(app, "tabPage8", "removelanguage");
                Wait.Until(() => !File.Exists(panel.Local("/opt/languages/usr/fr.txt")));
                Ui.WaitFor(() => app.Control<ListBox>("languagebox").Items.Cast<string>().SequenceEqual(new[] { "de.txt" }));
            }
        }

        /// <summary>
        /// Needs no panel. Received text is written into RxString and TestRx is called as if the
        /// text had arrived. Each line has the form LS:index:folder:name, the folder picks the
        /// target box, and index 0 empties that box before adding.
        /// </summary>
        [Fact]
        public void Listing_FillsItsOwnBox_ClearsAtIndexZero_HidesTstLua()
        {
            using (Configurator app = new Configurator())
            {
                Action<string> receive = lines => Ui.Run(() =>
                {
                    app.Form.Set("RxString", lines);
                    app.Form.Call("TestRx", null, EventArgs.Empty);
                });
                // The tst.lua entry is dropped from the functions box. usericonsbox gets nothing
                // because no line names its folder.
                receive("LS:0:/opt/languages/usr:a.txt\nLS:1:/opt/languages/usr:b.txt\nLS:0:/opt/bin/logic/functions:tst.lua\nLS:1:/opt/bin/logic/functions:f.lua\n");
                Assert.Equal(new[] { "a.txt", "b.txt" }, app.Items("languagebox"));
                Assert.Equal(new[] { "f.lua" }, app.Items("functions_listbox"));
                Assert.Empty(app.Items("usericonsbox"));

                // A new index-0 line for the languages folder clears a.txt and b.txt, leaving only
                // c.txt.
                receive("LS:0:/opt/languages/usr:c.txt\n");
                Assert.Equal(new[] { "c.txt" }, app.Items("languagebox"));
            }
        }

        /// <summary>
        /// The first queued path cannot be opened. The whole queue, including the real file after
        /// it, is discarded once the error is shown.
        /// </summary>
        [Fact]
        public void UploadQueue_DroppedWhenAFileCannotBeOpened()
        {
            using (Configurator app = new Configurator())
            {
                // Files returns quoted text; splitting on quotes and dropping blank pieces
                // recovers the bare path.
                string[] files = Files("x.png").Split('"').Where(s => s.Trim().Length > 0).ToArray();
                Ui.Run(() => app.Form.Set("filelist", new System.Collections.Generic.List<string> { "/nonexistent/missing.png", files[0] }));
                // Posted rather than run synchronously, so the test can go on to close the message
                // box that upload_files raises.
                Ui.Post(() => app.Form.Call("upload_files", "/opt/icons/usr/"));
                Assert.Contains("Cannot open", Ui.CloseMessageBox());
                Ui.WaitFor(() => app.Form.Get<System.Collections.Generic.List<string>>("filelist").Count == 0, 5);
            }
        }
    }
}
