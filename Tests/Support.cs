using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One UI thread for every test, running a message loop as Application.Run does. Forms are
    /// made and driven on it; the test thread waits with a time limit, so nothing hangs.
    /// </summary>
    static class Ui
    {
        static Exception failure;
        static readonly Control marshal = Start();

        static Control Start()
        {
            Control control = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        public static T Run<T>(Func<T> function)
        {
            if (!marshal.InvokeRequired)
                return function();
            T result = default(T);
            Exception error = null;
            IAsyncResult done = marshal.BeginInvoke((Action)(() =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
            }));
            if (!done.AsyncWaitHandle.WaitOne(15000))
                throw new TimeoutException("The UI thread did not answer (a modal window left open?)");
            if (error != null)
                throw new TargetInvocationException(error);
            return result;
        }

        public static void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>Starts an action that may open a modal window, without waiting for it.</summary>
        public static void Post(Action action)
        {
            failure = null;
            marshal.BeginInvoke((Action)(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            }));
        }

        public static void WaitFor(Func<bool> condition, int seconds = 15)
        {
            Wait.Until(() =>
            {
                if (failure != null)
                    throw new TargetInvocationException(failure);
                return Run(condition);
            }, seconds);
        }

        /// <summary>Waits for a file dialog and answers it as a user types a name and presses OK.</summary>
        public static void Answer(FileDialog dialog, string fileNames)
        {
            WaitFor(() => dialog.Get<Form>("form").Visible);
            Run(() =>
            {
                dialog.Get<ComboBox>("fileNameComboBox").Text = fileNames;
                dialog.Get<Button>("openSaveButton").PerformClick();
            });
        }

        /// <summary>Waits for a message box, closes it and returns its text.</summary>
        public static string CloseMessageBox()
        {
            Form box = null;
            WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
            string text = Run(() =>
            {
                box.Close();
                return box.Get<string>("msgbox_text");
            });
            WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(box));
            return text;
        }
    }

    static class Reflect
    {
        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }

        public static T Get<T>(this object target, string name)
        {
            return (T)Field(target.GetType(), name).GetValue(target);
        }

        public static void Set(this object target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
        }

        public static object Call(this object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
    }

    static class Wait
    {
        public static void Until(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not met in " + seconds + " s");
                Thread.Sleep(50);
            }
        }

        public static string Repo(string path)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Panel.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return Path.Combine(dir, path);
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "paneltest-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// The panel stand-in on a virtual serial port, started with stubs/panel.sh as the README
    /// says; or, when silent, a port whose far end never answers.
    /// </summary>
    sealed class PanelStandIn : IDisposable
    {
        static int next = 40 + Process.GetCurrentProcess().Id % 100 * 10;
        readonly Process process;
        readonly List<string> commands = new List<string>();
        public readonly string Folder = Wait.NewFolder();
        public readonly string Port = "/dev/ttyUSB" + Interlocked.Increment(ref next);

        public PanelStandIn(string version, bool silent = false)
        {
            File.Delete(Port);
            ProcessStartInfo start = silent
                ? new ProcessStartInfo("socat", "PTY,link=" + Port + ",raw,echo=0 EXEC:\"sleep 60\"")
                : new ProcessStartInfo("bash", Wait.Repo("stubs/panel.sh") + " " + Folder + " " + version + " " + Port);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            process = Process.Start(start);
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("panel: "))
                    lock (commands) commands.Add(e.Data.Substring(7));
            };
            process.BeginErrorReadLine();
            Wait.Until(() => File.Exists(Port));
        }

        /// <summary>The lines the panel received, in order.</summary>
        public string[] Commands
        {
            get { lock (commands) return commands.ToArray(); }
        }

        public string Local(string panelPath)
        {
            return Path.Combine(Folder, panelPath.TrimStart('/'));
        }

        public void Put(string panelPath, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Local(panelPath)));
            File.WriteAllBytes(Local(panelPath), bytes);
        }

        public void Dispose()
        {
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit(5000);
            File.Delete(Port);
        }
    }

    /// <summary>The configurator's own Form1, shown on the UI thread.</summary>
    sealed class Configurator : IDisposable
    {
        /// <summary>
        /// Form1 loads AboutFile.rtf from the running executable's folder, where the build ships it
        /// beside the configurator. Under dotnet test that executable is the test host, so the
        /// shipped file is put beside it too.
        /// </summary>
        static Configurator()
        {
            string beside = Path.Combine(Application.StartupPath, "AboutFile.rtf");
            if (!File.Exists(beside))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AboutFile.rtf"), beside);
        }

        public readonly Form Form = Ui.Run(() =>
        {
            Form form = new WindowsFormsApplication1.Form1();
            form.Show();
            return form;
        });

        public T Control<T>(string name)
        {
            return Form.Get<T>(name);
        }

        public string Text(string control)
        {
            return Ui.Run(() => Control<Control>(control).Text);
        }

        public OpenFileDialog OpenDialog
        {
            get { return Control<OpenFileDialog>("openFileDialog1"); }
        }

        public SaveFileDialog SaveDialog
        {
            get { return Control<SaveFileDialog>("saveFileDialog1"); }
        }

        /// <summary>Chooses the panel's port and connects, then waits for the version.</summary>
        public void Connect(PanelStandIn panel)
        {
            Ui.Run(() =>
            {
                ComboBox ports = Control<ComboBox>("comboBox1");
                ports.SelectedIndex = ports.Items.IndexOf(panel.Port);
                Control<Button>("connect_button").PerformClick();
            });
            Ui.WaitFor(() => Control<Label>("versionlabel").Text.StartsWith("Version: ") && Control<Label>("label2").Text == "CONNECTED ");
        }

        /// <summary>
        /// Clicks a button as soon as it can be clicked (a listing keeps the tabs busy for a
        /// moment), without waiting for its handler, which may open a modal window. As a mouse
        /// does, the press moves focus to the button first.
        /// </summary>
        public void Click(string button)
        {
            Wait.Until(() =>
            {
                int state = 0;
                Ui.Post(() =>
                {
                    Button target = Control<Button>(button);
                    state = target.Enabled && target.Parent.Enabled ? 1 : 2;
                    if (state == 1)
                    {
                        target.Focus();
                        target.PerformClick();
                    }
                });
                Wait.Until(() => state != 0);
                return state == 1;
            });
        }

        public void SelectTab(string tabPage)
        {
            Ui.Run(() => Control<TabControl>("tabControl1").SelectedTab = Control<TabPage>(tabPage));
        }

        public string[] Items(string listBox)
        {
            return Ui.Run(() => Control<ListBox>(listBox).Items.Cast<string>().ToArray());
        }

        public void WaitUntilReady()
        {
            Ui.WaitFor(() => Control<Label>("label2").Text == "READY" || Control<Label>("label2").Text == "CONNECTED ");
        }

        public void Dispose()
        {
            Ui.Run(() => Form.Close());
        }
    }
}
