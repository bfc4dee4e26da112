// Serial line stand-in: Mono's System.IO.Ports.SerialPort never raises DataReceived and its
// ReadExisting blocks while nothing is waiting, so the configurator and the plug-in could not hear
// the panel under Mono. This declares the class with only the members they call. It opens the
// port's device file, reads it on a background thread and raises DataReceived; ReadExisting
// returns what has arrived without blocking. Compiled only off Windows (warning CS0436 expected).
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    internal class SerialPort : Component
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }

        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern int poll(ref PollFd fds, uint nfds, int timeout);

        /// <summary>
        /// One open of the device: the reader thread owns the descriptor and closes it when the
        /// port is closed, so a later open never shares it.
        /// </summary>
        private class Line
        {
            public int fd;
            public volatile bool open = true;
        }

        private Line line;
        private readonly StringBuilder received = new StringBuilder();

        public SerialPort(IContainer container)
        {
            container.Add(this);
        }

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Handshake Handshake { get; set; }
        public string NewLine { get; set; } = "\n";
        public int WriteTimeout { get; set; }
        public bool IsOpen { get { return line != null; } }

        public event SerialDataReceivedEventHandler DataReceived;

        public static string[] GetPortNames()
        {
            return new[] { "ttyS*", "ttyUSB*", "ttyACM*" }
                .SelectMany(pattern => Directory.GetFiles("/dev", pattern)).ToArray();
        }

        public void Open()
        {
            if (IsOpen)
                throw new InvalidOperationException("Port is already open");
            int fd = open(PortName, O_RDWR | O_NOCTTY);
            if (fd < 0)
                throw new IOException("Cannot open " + PortName + " (errno " + Marshal.GetLastWin32Error() + ")");
            lock (received)
                received.Clear();
            line = new Line { fd = fd };
            Line current = line;
            new Thread(() => ReadLoop(current)) { IsBackground = true }.Start();
        }

        public void Close()
        {
            if (line != null)
                line.open = false;
            line = null;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        public void Write(string text)
        {
            if (!IsOpen)
                throw new InvalidOperationException("Port is closed");
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            int done = 0;
            while (done < bytes.Length)
            {
                byte[] rest = bytes.Skip(done).ToArray();
                int n = (int)write(line.fd, rest, (IntPtr)rest.Length);
                if (n < 0)
                    throw new IOException("Write to " + PortName + " failed (errno " + Marshal.GetLastWin32Error() + ")");
                done += n;
            }
        }

        public string ReadExisting()
        {
            lock (received)
            {
                string text = received.ToString();
                received.Clear();
                return text;
            }
        }

        private void ReadLoop(Line current)
        {
            byte[] buffer = new byte[4096];
            while (current.open)
            {
                PollFd pfd = new PollFd { fd = current.fd, events = POLLIN };
                if (poll(ref pfd, 1, 100) <= 0 || !current.open)
                    continue;
                int n = (int)read(current.fd, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                {
                    Thread.Sleep(100);
                    continue;
                }
                lock (received)
                    received.Append(Encoding.ASCII.GetString(buffer, 0, n));
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, null);
            }
            close(current.fd);
        }
    }
}
