// Host example: does the host engineering program's part and no more. It makes the device data
// from a parameter file, creates the plug-in as the host would, calls CreateImage through
// IDeviceCreateImage and prints what came back.
using System;
using System.IO;
using TouchITPlugin;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;

namespace Host
{
    static class Program
    {
        /// <summary>The device's parameter memory, read from the file.</summary>
        class DeviceData : IDeviceData
        {
            public byte[] ParameterMemory { get; set; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            IDeviceData device = new DeviceData { ParameterMemory = File.ReadAllBytes(args[0]) };
            IDeviceCreateImage plugin = new TouchItPluginClass();
            IMAGE_SEGMENTS image;
            IStream procedures;
            try
            {
                plugin.CreateImage(device, null, default(DEVICE_ACCESS_TYPE), null, 0, out image, out procedures);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return;
            }
            foreach (IMAGE_SEGMENT segment in image.segments)
                Console.WriteLine("Segment " + segment.location.addrSpace + " at 0x" + segment.location.dwStartAddr.ToString("X4") + ": " + segment.data.Length + " bytes");
            byte[] buffer = new byte[16];
            uint read;
            int records = -1;   // the first 16 bytes are the interpreter's class id
            do
            {
                procedures.Read(buffer, 16, out read);
                if (read == 16)
                    records++;
            }
            while (read == 16);
            Console.WriteLine("Procedures: " + records);
        }
    }
}
