/*
 * Parses hex bytes from the command line, prints five hand-built procedures with their bytes, code
 * and interpreter text, then runs the standard image builder on the same bytes. The result is
 * attached to an ImageHelper, its EEPROM segment at 0x4000 is looked up, and the image is turned
 * back into native segments and a procedure stream whose size is reported.
 */
using System;
using System.Globalization;
using System.Linq;
using WELROTRO.DownloadImageHelper;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;

namespace Example
{
    /// <summary>
    /// Builds procedures and an image from the bytes given on the command line (hex, e.g. 0A 1B 2C)
    /// and prints them.
    /// </summary>
    static class Program
    {
        class DeviceData : IDeviceData
        {
            public byte[] ParameterMemory { get; set; }
        }

        static void Main(string[] args)
        {
            // Each argument is one hex byte such as 0A; anything else makes byte.Parse throw.
            byte[] data = args.Select(a => byte.Parse(a, NumberStyles.HexNumber)).ToArray();
            // Last address written, inclusive: three bytes give 0x4002, and with no bytes Math.Max
            // keeps it at 0x4000 rather than 0x3FFF.
            ushort end = (ushort)(0x4000 + Math.Max(data.Length, 1) - 1);

            Print("CreateConnectProcedure()", Procedure.CreateConnectProcedure());
            Print("CreateUnloadProcedure(2)", Procedure.CreateUnloadProcedure(2));
            Print("CreateWriteDirectProcedure(0x4000, 0x" + end.ToString("X4") + ", data)", Procedure.CreateWriteDirectProcedure(0x4000, end, data));
            Print("CreatePropWriteDirectProcedure(1, 2, 0x123, data, 0x045)", Procedure.CreatePropWriteDirectProcedure(1, 2, 0x123, data, 0x045));
            Print("CreateEnableSegmentWriteProcedure(true)", Procedure.CreateEnableSegmentWriteProcedure(true));

            IMAGE_SEGMENTS segments;
            IStream stream;
            new StdDeviceCreateImageClass().CreateImage(new DeviceData { ParameterMemory = data }, null, default(DEVICE_ACCESS_TYPE), null, 0, out segments, out stream);
            ImageHelper image = new ImageHelper();
            image.Attach(segments, stream);
            // FindImageSegment returns null when nothing is there; the standard builder always
            // makes this segment, even for empty data.
            ImageSegment segment = image.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, 0x4000));
            Console.WriteLine("Segment at EEPROM 0x4000: " + segment.DataSize + " bytes: " + BitConverter.ToString(segment.Data));

            IMAGE_SEGMENTS again = image.CreateNativeSegments();
            IStream procedures = image.CreateProcedureStream();
            byte[] buffer = new byte[4096];
            uint read;
            procedures.Read(buffer, (uint)buffer.Length, out read);
            Console.WriteLine("Created again: " + again.segments.Length + " segment(s), procedure stream of " + read + " bytes ("
                + (read - Procedure.MaxProcedureLength) / Procedure.MaxProcedureLength + " procedures after the interpreter id)");
        }

        static void Print(string call, Procedure procedure)
        {
            Console.WriteLine(call);
            Console.WriteLine("  bytes: " + BitConverter.ToString(procedure.ProcedureData));
            // A first byte of 0xF0 marks an extended code, which is then shown instead of the
            // plain code.
            Console.WriteLine("  code:  " + (procedure.ProcedureData[0] == 0xF0 ? "extended " + procedure.EibAdm1ExtendedCode : procedure.EibAdm1Code.ToString()));
            Console.WriteLine("  text:  " + procedure);
        }
    }
}
