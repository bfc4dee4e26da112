// Panel stand-in: plays the wall panel on the far end of the serial line. It keeps the panel's
// files in the folder given on its command line (panel path /opt/... is <folder>/opt/...) and
// answers the panel's line protocol on standard input and output from what is in that folder.
// stubs/panel.sh links a virtual serial port to it with socat.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Panel
{
    public static class Program
    {
        private static string root;
        /// <summary>Reply prefix of the put or update in progress ("PUT" or "UPDATE"), else null.</summary>
        private static string transfer;
        private static string target;
        private static readonly List<byte> received = new List<byte>();

        public static void Main(string[] args)
        {
            root = Path.GetFullPath(args[0]);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                Console.Error.WriteLine("panel: " + (line.Length > 70 ? line.Substring(0, 70) + "..." : line));
                Handle(line.Trim());
                Console.Out.Flush();
            }
        }

        private static void Reply(string line)
        {
            Console.Out.Write(line + "\n");
        }

        private static string Local(string panelPath)
        {
            return Path.Combine(root, panelPath.TrimStart('/'));
        }

        private static void Handle(string line)
        {
            if (line.Length == 0)
            {
                Reply("OK");
                return;
            }
            if (transfer != null)
            {
                if (line == "DONE")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.WriteAllBytes(target, received.ToArray());
                    Reply(transfer + ":DONE");
                    transfer = null;
                }
                else
                {
                    for (int i = 0; i + 1 < line.Length; i += 2)
                        received.Add(Convert.ToByte(line.Substring(i, 2), 16));
                    Reply(transfer + ":CONT");
                }
                return;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "get":
                    SendData(arg, File.Exists(Local(arg)) ? File.ReadAllBytes(Local(arg)) : new byte[0]);
                    break;
                case "put":
                case "update":
                    transfer = command.ToUpperInvariant();
                    target = Local(command == "put" ? arg : "/tmp/update.tgz");
                    received.Clear();
                    Reply(transfer + ":START");
                    break;
                case "ls":
                    Reply("LS:START");
                    string dir = Local(arg);
                    if (Directory.Exists(dir))
                    {
                        string[] names = Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
                        for (int i = 0; i < names.Length; i++)
                            Reply("LS:" + i + ":" + arg + ":" + names[i]);
                    }
                    Reply("LS:DONE");
                    break;
                case "rm":
                    Remove(arg);
                    break;
                case "snapshot":
                case "snapshot+":
                    SendData("snapshot", Snapshot(command == "snapshot+"));
                    break;
            }
        }

        /// <summary>Sends bytes as GET lines of at most 32 bytes in upper-case hex.</summary>
        private static void SendData(string name, byte[] data)
        {
            Reply("GET:" + name + ":START");
            for (int i = 0; i < data.Length; i += 32)
            {
                StringBuilder hex = new StringBuilder();
                for (int j = i; j < Math.Min(i + 32, data.Length); j++)
                    hex.Append(data[j].ToString("X2"));
                Reply("GET:" + name + ":" + hex);
            }
            Reply("GET:" + name + ":DONE");
        }

        /// <summary>A trailing * removes every file in that folder.</summary>
        private static void Remove(string panelPath)
        {
            if (panelPath.EndsWith("*"))
            {
                string dir = Local(panelPath.TrimEnd('*'));
                if (Directory.Exists(dir))
                    foreach (string file in Directory.GetFiles(dir))
                        File.Delete(file);
            }
            else if (File.Exists(Local(panelPath)))
                File.Delete(Local(panelPath));
        }

        /// <summary>The panel's files under opt as .tgz; knx_config only when asked for.</summary>
        private static byte[] Snapshot(bool withKnxConfig)
        {
            ProcessStartInfo tar = new ProcessStartInfo("tar", "czf - -C \"" + root + "\" "
                + (withKnxConfig ? "" : "--exclude=opt/config/knx_config ") + "opt")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(tar))
            using (MemoryStream archive = new MemoryStream())
            {
                process.StandardOutput.BaseStream.CopyTo(archive);
                process.WaitForExit();
                return archive.ToArray();
            }
        }
    }
}
