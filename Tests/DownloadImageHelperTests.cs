/*
 * Tests the download image helpers. Procedure factories encode commands as fixed 16-byte records
 * whose leading byte or two give the ADM1 code, and the tests check their packing, limits and
 * text. ResourceLocation names either an address or an object and property pair. ImageHelper takes
 * the segments and procedure stream from StdDeviceCreateImageClass, finds segments by location,
 * and rebuilds both native forms. ReadAll and StandardImage are the shared helpers for the image
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using WELROTRO.DownloadImageHelper;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;
using Xunit;
using Codes = WELROTRO.DownloadImageHelper.Procedure.EibAdm1Codes;
using ExtendedCodes = WELROTRO.DownloadImageHelper.Procedure.EibAdm1ExtendedCodes;

namespace Tests
{
    /// <summary>Device data as the host hands it over: the device's parameter memory.</summary>
    sealed class DeviceData : IDeviceData
    {
        /// <summary>
        /// CreateImage reads this memory; the image test finds it unchanged in the segment at
        /// EEPROM 0x4000.
        /// </summary>
        public byte[] ParameterMemory { get; set; }
    }

    public class DownloadImageHelperTests
    {
        /// <summary>
        /// Pads the given leading bytes with zeros to the 16-byte record size.
        /// </summary>
        static byte[] Record(params byte[] head)
        {
            byte[] record = new byte[16];
            head.CopyTo(record, 0);
            return record;
        }

        /// <summary>
        /// A 7-byte buffer, smaller than one record, makes records span several reads. Reading
        /// stops when a call returns 0 bytes.
        /// </summary>
        static byte[] ReadAll(IStream stream)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[7];
            uint read;
            do
            {
                stream.Read(buffer, (uint)buffer.Length, out read);
                all.Write(buffer, 0, (int)read);
            }
            while (read > 0);
            return all.ToArray();
        }

        /// <summary>
        /// Only the memory matters here; the remaining arguments are passed as null, default or 0.
        /// </summary>
        internal static void StandardImage(byte[] memory, out IMAGE_SEGMENTS segments, out IStream procedures)
        {
            new StdDeviceCreateImageClass().CreateImage(new DeviceData { ParameterMemory = memory }, null, default(DEVICE_ACCESS_TYPE), null, 0, out segments, out procedures);
        }

        [Fact]
        public void Procedures_BuiltAsRecords_ReadBackWithCodeAndText()
        {
            // Code 0x08, then the address 0x1234 and the value 0x1FFF, each high byte first.
            // ToString names the record by its first byte.
            Procedure write = Procedure.CreateWriteProcedure(0x1234, 0x1FFF);
            Assert.Equal(Record(0x08, 0x12, 0x34, 0x1F, 0xFF), write.ProcedureData);
            Assert.Equal(Codes.ADM1_Write, write.EibAdm1Code);
            Assert.Equal("ADM1 0x08", write.ToString());

            Procedure load = Procedure.CreateObjectTypeLoadProcedure(0x0102, 3);
            // Extended records start with 0xF0, then the extended code, the object type 0x0102
            // high byte first, and 3.
            Assert.Equal(Record(0xF0, (byte)ExtendedCodes.ADM1_ObjTypeLoad, 0x01, 0x02, 0x03), load.ProcedureData);
            Assert.Equal(ExtendedCodes.ADM1_ObjTypeLoad, load.EibAdm1ExtendedCode);
        }

        [Fact]
        public void StateMachineIndex_InHighNibble_OverflowAbove15()
        {
            // The state machine index goes in the high nibble and the record's own code in the low
            // nibble: index 5 with code 1 gives 0x51. Index 16 no longer fits a nibble and throws.
            Assert.Equal(0x51, Procedure.CreateLoadProcedure(5).ProcedureData[0]);
            Assert.Equal(0x24, Procedure.CreateUnloadProcedure(2).ProcedureData[0]);
            Assert.Equal(0xF3, Procedure.CreateAbsDataSegmentProcedure(15, 0, 0, 0, 0, 0).ProcedureData[0]);
            Assert.Throws<OverflowException>(() => Procedure.CreateLoadCompletedProcedure(16));
        }

        [Fact]
        public void ExtendedHeader_AndPayloadCutAt16Bytes()
        {
            // 20 data bytes, but after the 6 header bytes the 16-byte record holds only the first
            // 10.
            byte[] data = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            Procedure procedure = Procedure.CreateObjectTypeScalarPropWriteDirectProcedure(0x0A0B, 1, 2, data);
            Assert.Equal(16, procedure.ProcedureData.Length);
            Assert.Equal(new byte[] { 0xF0, (byte)ExtendedCodes.ADM1_ObjTypePropWrite1, 0x0A, 0x0B, 1, 2 }, procedure.ProcedureData.Take(6));
            Assert.Equal(data.Take(10), procedure.ProcedureData.Skip(6));
        }

        [Fact]
        public void StartAndCount_Packed12Bit_Addresses20Bit()
        {
            // The three bytes 0x01, 0x23, 0x45 hold the start's low 12 bits (0x123) and the count
            // 0x045; the start's top digit 1 does not appear.
            Assert.Equal(Record(0x05, 1, 2, 0x01, 0x23, 0x45, 0xAA),
                Procedure.CreatePropWriteDirectProcedure(1, 2, 0x1123, new byte[] { 0xAA }, 0x045).ProcedureData);
            // Bytes 1 to 4 hold the low 16 bits of the address and of the count. The last byte
            // 0x11 carries the next four bits of each, and the address's 3 above 20 bits is
            // dropped.
            Assert.Equal(Record(0x38, 0x23, 0x45, 0xAB, 0xCD, 0x11),
                Procedure.CreateWriteUserMemProcedure(0x312345, 0x1ABCD).ProcedureData);
        }

        [Fact]
        public void DataCount_EqualsDataBytesInRecord()
        {
            byte[] data = Enumerable.Repeat((byte)0xFF, 20).ToArray();
            foreach (Procedure procedure in new[] {
                Procedure.CreatePropWriteDirectProcedure(1, 2, 0x123, data),
                Procedure.CreatePropWriteVerifyDirectProcedure(1, 2, 0, data),
                Procedure.CreatePropCompareDirectProcedure(1, 2, 0, data),
                Procedure.CreateInvokeFunctionPropDirectProcedure(1, 2, data) })
            {
                // The count byte gives the bytes actually stored, 10 for 20 input bytes, not the
                // input length. Three bytes give 3.
                Assert.Equal(10, procedure.ProcedureData[5]);
                Assert.Equal(10, procedure.ProcedureData.Skip(6).Count(b => b == 0xFF));
            }
            Assert.Equal(3, Procedure.CreatePropCompareDirectProcedure(1, 2, 0, new byte[3]).ProcedureData[5]);
        }

        [Fact]
        public void Adm1Code_MasksLoadLoadCompletedSegmentAndUnload()
        {
            // Each code is read with the state machine index masked off: load with index 5 still
            // reports ADM1_Load.
            Assert.Equal(Codes.ADM1_Load, Procedure.CreateLoadProcedure(5).EibAdm1Code);
            Assert.Equal(Codes.ADM1_Segment, Procedure.CreateTaskControl1Procedure(2, 0, 0).EibAdm1Code);
            Assert.Equal(Codes.ADM1_Unload, Procedure.CreateUnloadProcedure(7).EibAdm1Code);
            Assert.Equal(Codes.ADM1_LoadCompleted, Procedure.CreateLoadCompletedProcedure(3).EibAdm1Code);
        }

        [Fact]
        public void ExtendedCode_RefusedForPlainRecordWithItsText()
        {
            // The message names the record by its ToString text.
            NotSupportedException error = Assert.Throws<NotSupportedException>(() => Procedure.CreateConnectProcedure().EibAdm1ExtendedCode);
            Assert.Equal("Procedure 'ADM1 0x0E' does not have an EibAdm1ExtendedCode", error.Message);
        }

        [Fact]
        public void ResourceLocation_AddressOrObjectProperty_AsNativeLocation()
        {
            // The address form leaves object index and property id at 0; the property form leaves
            // the base address at 0.
            ResourceLocation address = new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, 0x4000);
            ResourceLocation property = new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, 3, 17);
            Assert.Equal(new object[] { 0x4000u, (ushort)0, (ushort)0 }, new object[] { address.BaseAddress, address.ObjectIndex, address.PropertyID });
            Assert.Equal(new object[] { 0u, (ushort)3, (ushort)17 }, new object[] { property.BaseAddress, property.ObjectIndex, property.PropertyID });

            IMAGE_SEGMENTS segments;
            IStream procedures;
            StandardImage(new byte[] { 1, 2 }, out segments, out procedures);
            // The created segment is relocated to an object and property location. It must then be
            // found by that location and keep it when rebuilt.
            segments.segments[0].location = new RESOURCE_LOCATION { addrSpace = ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, wObjectIdx = 3, wPropertyId = 17 };
            ImageHelper image = new ImageHelper();
            image.Attach(segments, procedures);
            Assert.NotNull(image.FindImageSegment(property));
            Assert.Equal(segments.segments[0].location, image.CreateNativeSegments().segments[0].location);
        }

        [Fact]
        public void ImageHelper_AttachFindCreate_GivesEqualImage()
        {
            // 300 bytes, with i times 5 wrapping when cast to byte.
            byte[] memory = Enumerable.Range(0, 300).Select(i => (byte)(i * 5)).ToArray();
            IMAGE_SEGMENTS segments, again;
            IStream procedures, original;
            StandardImage(memory, out segments, out procedures);
            // A second image from the same memory provides a procedure stream to compare with,
            // leaving the first one unread for Attach.
            StandardImage(memory, out again, out original);
            byte[] stream = ReadAll(original);

            ImageHelper image = new ImageHelper();
            image.Attach(segments, procedures);
            ImageSegment segment = image.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, 0x4000));
            Assert.Equal(300u, segment.DataSize);
            Assert.Equal(memory, segment.Data);
            // Lookup needs the exact location; one byte past the segment's start finds nothing.
            Assert.Null(image.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_EEPROM, 0x4001)));

            again = image.CreateNativeSegments();
            Assert.Equal(segments.segments.Single().location, again.segments.Single().location);
            Assert.Equal(memory, again.segments.Single().data);
            // The rebuilt procedure stream must match the original byte for byte.
            Assert.Equal(stream, ReadAll(image.CreateProcedureStream()));
        }
    }
}
