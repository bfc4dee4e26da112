// Host interop stand-in: the host engineering program's own types (its download engine) cannot be
// had. Only the members that the library, the plug-in and these stand-ins call are declared. The
// interpreter formats a text from the procedure bytes it was given; the standard image builder
// makes a device's image from the device data it is handed.
using System;
using System.IO;
using System.Runtime.InteropServices;
using WELROTRO.Interop.EtecDOM;

namespace WELROTRO.Interop.EtecHawk
{
    public enum ADDRESS_SPACE
    {
        ADDRESS_SPACE_EEPROM
    }

    public struct RESOURCE_LOCATION
    {
        public ADDRESS_SPACE addrSpace;
        public uint dwStartAddr;
        public ushort wObjectIdx;
        public ushort wPropertyId;
    }

    /// <summary>One piece of a download image: where it goes and its bytes.</summary>
    public struct IMAGE_SEGMENT
    {
        public RESOURCE_LOCATION location;
        public byte[] data;
    }

    public struct IMAGE_SEGMENTS
    {
        public IMAGE_SEGMENT[] segments;
    }

    public interface IStream
    {
        void Read(byte[] pv, uint cb, out uint pcbRead);
    }

    public interface HawkProgressGear
    {
    }

    public interface IProcedureInterpreterDisp
    {
        byte[] Procedure { set; }
    }

    public interface IProcedureText
    {
        void Format(out string text);
    }

    [Guid("5b0e4d3c-7a61-4f0e-9d1a-2c8e6f3b9a47")]
    public class Adm1InterpreterClass : IProcedureInterpreterDisp, IProcedureText
    {
        private byte[] procedure;

        public byte[] Procedure
        {
            set { procedure = value; }
        }

        /// <summary>First line: the code (or 0xF0 and the extended code); second: every byte.</summary>
        public void Format(out string text)
        {
            string code = procedure[0] == 0xF0
                ? "extended 0x" + procedure[1].ToString("X2")
                : "0x" + procedure[0].ToString("X2");
            text = "ADM1 " + code + "\r\n" + BitConverter.ToString(procedure).Replace('-', ' ');
        }
    }

    public interface IDeviceCreateImage
    {
        void CreateImage(
            IDeviceData pDeviceData,
            IDeviceDescriptor pTarget,
            DEVICE_ACCESS_TYPE eDeviceAccess,
            HawkProgressGear gear,
            uint dwOptions,
            out IMAGE_SEGMENTS pImage,
            out IStream ppProcedureStream);
    }

    /// <summary>
    /// The standard image: the device's parameter memory as one EEPROM segment at 0x4000, and a
    /// procedure stream (the ADM1 interpreter's class id, then 16-byte records) that connects,
    /// writes that range and disconnects.
    /// </summary>
    public class StdDeviceCreateImageClass : IDeviceCreateImage
    {
        private const uint EepromStart = 0x4000;

        public void CreateImage(
            IDeviceData pDeviceData,
            IDeviceDescriptor pTarget,
            DEVICE_ACCESS_TYPE eDeviceAccess,
            HawkProgressGear gear,
            uint dwOptions,
            out IMAGE_SEGMENTS pImage,
            out IStream ppProcedureStream)
        {
            byte[] memory = pDeviceData.ParameterMemory;
            pImage = new IMAGE_SEGMENTS
            {
                segments = new[]
                {
                    new IMAGE_SEGMENT
                    {
                        location = new RESOURCE_LOCATION { addrSpace = ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, dwStartAddr = EepromStart },
                        data = (byte[])memory.Clone()
                    }
                }
            };
            uint end = EepromStart + (uint)memory.Length - 1;
            MemoryStream stream = new MemoryStream();
            stream.Write(typeof(Adm1InterpreterClass).GUID.ToByteArray(), 0, 16);
            stream.Write(Record(0x0E), 0, 16);
            stream.Write(Record(0x08, (byte)(EepromStart >> 8), (byte)(EepromStart & 0xFF), (byte)(end >> 8), (byte)end), 0, 16);
            stream.Write(Record(0x0F), 0, 16);
            ppProcedureStream = new ReadStream(stream.ToArray());
        }

        private static byte[] Record(params byte[] head)
        {
            byte[] record = new byte[16];
            head.CopyTo(record, 0);
            return record;
        }

        private class ReadStream : IStream
        {
            private readonly MemoryStream stream;

            public ReadStream(byte[] bytes)
            {
                stream = new MemoryStream(bytes);
            }

            public void Read(byte[] pv, uint cb, out uint pcbRead)
            {
                pcbRead = (uint)stream.Read(pv, 0, (int)cb);
            }
        }
    }
}
