/*
 * Drives the plug-in end to end from the test thread: each HostCall posts CreateImage to the
 * shared UI thread, waits for its Form1 dialog to appear, and then lets a test pick a port, press
 * buttons or feed replies through reflection. PanelStandIn supplies a serial port whose far end
 * either answers as a panel with a given version or stays silent. Results come back in HostCall's
 * fields, and the plug-in's exceptions are read as outcomes such as "USB-Download done" or "No
 * Connection". Every test waits for Done, so no dialog is left open for the next one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TouchITPlugin;
using WELROTRO.Interop.EtecHawk;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plug-in as the host example joins it: TouchItPluginClass created and called through
    /// IDeviceCreateImage on the UI thread, its dialog driven while CreateImage waits for it.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// 16384 bytes of parameter memory whose values vary with position; byte i is (i * 7 + i /
        /// 256) truncated, so i = 300 gives 2101, stored as 53.
        /// </summary>
        static readonly byte[] Parameters = Enumerable.Range(0, 0x4000).Select(i => (byte)(i * 7 + i / 256)).ToArray();

        /// <summary>
        /// One CreateImage call in flight; its outputs and any exception are written on the UI
        /// thread and read by the test thread once Done is set.
        /// </summary>
        sealed class HostCall
        {
            public IMAGE_SEGMENTS Image;
            public IStream Procedures;
            public Exception Error;
            /// <summary>
            /// Volatile because the UI thread sets it while WaitDone polls it from the test thread.
            /// </summary>
            public volatile bool Done;
            public readonly Form1 Dialog;

            public HostCall()
            {
                // Posted rather than run, so the test thread is free while CreateImage waits on
                // its dialog; Ui.Run would block here until its time limit.
                Ui.Post(() =>
                {
                    IDeviceCreateImage plugin = new TouchItPluginClass();
                    try
                    {
                        // Only ParameterMemory is filled; the descriptor, access type, progress
                        // gear and options are null or zero, as the host example passes them.
                        plugin.CreateImage(new DeviceData { ParameterMemory = Parameters }, null, default(WELROTRO.Interop.EtecDOM.DEVICE_ACCESS_TYPE), null, 0, out Image, out Procedures);
                    }
                    catch (Exception e)
                    {
                        // Kept rather than rethrown, because the tests read the plug-in's outcome
                        // from this exception's message.
                        Error = e;
                    }
                    Done = true;
                });
                // Post returns before the UI thread has started CreateImage, so the dialog is
                // awaited until it is visible.
                Ui.WaitFor(() => Application.OpenForms.OfType<Form1>().Any(f => f.Visible));
                // The first open Form1 is taken, so each test must leave no Form1 open behind it.
                Dialog = Ui.Run(() => Application.OpenForms.OfType<Form1>().First());
            }

            public T Control<T>(string name)
            {
                return Dialog.Get<T>(name);
            }

            public void Connect(string port)
            {
                Ui.Run(() =>
                {
                    ComboBox ports = Control<ComboBox>("comboBox1");
                    // The port is chosen by its text, so it must appear among the dialog's ports;
                    // IndexOf gives -1 otherwise, which clears the selection.
                    ports.SelectedIndex = ports.Items.IndexOf(port);
                    Control<Button>("connectbutton").PerformClick();
                });
            }

            /// <summary>
            /// Fifteen seconds by default; tests with a longer transfer or a shorter countdown pass
            /// their own limit.
            /// </summary>
            public void WaitDone(int seconds = 15)
            {
                Wait.Until(() => Done, seconds);
            }
        }

        static byte[] Buffer()
        {
            // The buffer the dialog is expected to hold: 0x4000 zero bytes, the parameters from
            // 0x4000 to 0x7FFF, then 0x8000 zero bytes, 65536 bytes in all.
            return new byte[0x4000].Concat(Parameters).Concat(new byte[0x8000]).ToArray();
        }

        [Fact]
        public void CreateImage_FillsDialogBufferAndCountsDown_FullDownloadReturnsStandardImage()
        {
            HostCall host = new HostCall();
            Assert.Equal(Buffer(), Ui.Run(() => host.Dialog.Get<byte[]>("data")));
            // The button's text turns into a countdown once the dialog starts it.
            Ui.WaitFor(() => host.Control<Button>("etsbutton").Text.StartsWith("Full ETS Download in "));

            Ui.Run(() => host.Control<Button>("etsbutton").PerformClick());
            host.WaitDone();
            Assert.Null(host.Error);
            // A full download gives the standard image: one segment holding the parameters at
            // EEPROM address 0x4000.
            Assert.Equal(Parameters, host.Image.segments.Single().data);
            Assert.Equal(0x4000u, host.Image.segments.Single().location.dwStartAddr);
        }

        [Fact]
        public void UsbDownload_Above2002_SendsParameterRangeToParseKnxConfig()
        {
            // Version "2.5" takes the branch for versions above 2002.
            using (PanelStandIn panel = new PanelStandIn("2.5"))
            {
                HostCall host = new HostCall();
                host.Connect(panel.Port);
                Ui.WaitFor(() => host.Control<Label>("USBlabel").Text == "Version: 2.5");
                Ui.Run(() => host.Control<Button>("usbbutton").PerformClick());
                host.WaitDone();

                // A USB download ends with CreateImage throwing this message instead of returning
                // an image.
                Assert.Equal("USB-Download done", host.Error.Message);
                Assert.Equal(Buffer().Skip(18421).Take(28672 - 18421), System.IO.File.ReadAllBytes(panel.Local("parse_knx_config")));
                Assert.Equal(100, Ui.Run(() => host.Control<ProgressBar>("progress").Value));
                // The lines the panel saw after the put command: all but the last have 2 to 64
                // characters, and the last is DONE.
                string[] lines = panel.Commands.SkipWhile(c => c != "put parse_knx_config").Skip(1).ToArray();
                Assert.Equal("DONE", lines.Last());
                Assert.All(lines.Take(lines.Length - 1), line => Assert.InRange(line.Length, 2, 64));
            }
        }

        [Fact]
        public void UsbDownload_UpTo2002_SendsWholeBufferToKnxConfig()
        {
            using (PanelStandIn panel = new PanelStandIn("2.2"))
            {
                HostCall host = new HostCall();
                host.Connect(panel.Port);
                Ui.WaitFor(() => host.Control<Label>("USBlabel").Text == "Version: 2.2");
                Ui.Run(() => host.Control<Button>("usbbutton").PerformClick());
                // The whole 64 KiB buffer takes longer to send, hence 30 seconds.
                host.WaitDone(30);

                Assert.Equal("USB-Download done", host.Error.Message);
                Assert.Equal(Buffer(), System.IO.File.ReadAllBytes(panel.Local("/opt/config/knx_config")));
            }
        }

        [Fact]
        public void Countdown_WithoutPort_ClosesWithStandardImage()
        {
            HostCall host = new HostCall();
            // With no port and no click, the countdown alone must close the dialog within 14
            // seconds and return the standard image.
            host.WaitDone(14);
            Assert.Null(host.Error);
            Assert.Equal(Parameters, host.Image.segments.Single().data);
        }

        [Fact]
        public void ClosingWindow_GivesNoConnection()
        {
            HostCall host = new HostCall();
            Ui.Run(() => host.Dialog.Close());
            host.WaitDone();
            Assert.Equal("No Connection", host.Error.Message);
        }

        [Fact]
        public void NoReplyAfterConnect_WatchdogGivesNoConnection()
        {
            // socat gives a port whose far end runs sleep and never replies.
            using (PanelStandIn silent = new PanelStandIn(null, silent: true))
            {
                HostCall host = new HostCall();
                bool closedOffUiThread = false;
                // Records whether FormClosing ever fires on a thread other than the dialog's own,
                // so the watchdog's close must reach the UI thread.
                Ui.Run(() => host.Dialog.FormClosing += (sender, e) => closedOffUiThread |= host.Dialog.InvokeRequired);
                host.Connect(silent.Port);
                host.WaitDone(5);
                Assert.Equal("No Connection", host.Error.Message);
                Assert.False(closedOffUiThread);
            }
        }

        [Fact]
        public void NonNumericMinorVersion_ReadAsMajorOnly()
        {
            using (PanelStandIn panel = new PanelStandIn("2.x"))
            {
                HostCall host = new HostCall();
                host.Connect(panel.Port);
                Ui.WaitFor(() => host.Control<Label>("USBlabel").Text == "Version: 2.x");
                // A minor part that is not a number is dropped, so "2.x" reads as 2000.
                Assert.Equal(2000, Ui.Run(() => host.Dialog.Get<int>("currentver")));
                Ui.Run(() => host.Dialog.Close());
                host.WaitDone();
            }
        }

        [Fact]
        public void EmptyVersionReply_LeavesDialogUnconnected()
        {
            HostCall host = new HostCall();
            Ui.Run(() =>
            {
                // Feeds a reply straight into the dialog's receive text and handler with no port:
                // a version history with a START and a DONE line and nothing between.
                host.Dialog.Set("RxString", "GET:/opt/config/version_history:START\nGET:/opt/config/version_history:DONE\n");
                host.Dialog.Call("TestRx", null, EventArgs.Empty);
            });
            // With no version line, currentver stays 0 and the USB button stays disabled.
            Assert.Equal(0, Ui.Run(() => host.Dialog.Get<int>("currentver")));
            Assert.False(Ui.Run(() => host.Control<Button>("usbbutton").Enabled));
            Ui.Run(() => host.Dialog.Close());
            host.WaitDone();
        }
    }
}
