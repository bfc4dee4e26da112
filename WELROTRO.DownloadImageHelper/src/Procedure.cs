using System;
using System.Runtime.InteropServices;

namespace WELROTRO.DownloadImageHelper
{
  /// <summary>
  /// A single ADM1 procedure, similar to a logical instruction.
  /// </summary>
  public class Procedure
  {
    #region members

    /// <summary>
    /// Identifier of the EtecHawk ADM1 interpreter.
    /// </summary>
    static Guid s_adm1Interpreter = Marshal.GenerateGuidForType ( typeof(WELROTRO.Interop.EtecHawk.Adm1InterpreterClass) );

    /// <summary>
    /// Every record has a fixed size of MaxProcedureLength (16) bytes. Unused trailing bytes stay
    /// zero, because a new byte array is zero-filled.
    /// </summary>
    byte [] _procedureData = new byte[MaxProcedureLength];

    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Procedure"/> class.
    /// </summary>
    /// <param name="data">The binary image data.</param>
    protected internal Procedure ( byte [] data )
    {
      // Raw form: the caller's bytes are taken as the whole record, so byte 0 must already hold
      // the code. Input longer than 16 bytes is cut to 16. Shorter input leaves the rest zero.
      CopyDataWithTargetOffset ( data, _procedureData, 0 );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Procedure"/> class.
    /// </summary>
    /// <param name="code">A procedure code.</param>
    /// <param name="data">Some binary image data.</param>
    protected Procedure ( EibAdm1Codes code, byte [] data )
    {
      _procedureData.Initialize ();
      // Convert.ToByte on the enum gives its numeric value. Every EibAdm1Codes value fits in a
      // byte, including ADM1_End at 0xFF.
      _procedureData[0] = Convert.ToByte(code);
      // Payload starts at byte 1, right after the code, so at most 15 payload bytes fit.
      CopyDataWithTargetOffset ( data, _procedureData, 1 );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Procedure"/> class.
    /// </summary>
    /// <param name="code">A procedure code.</param>
    protected Procedure ( EibAdm1Codes code )
    {
      _procedureData.Initialize ();
      _procedureData [ 0 ] = Convert.ToByte(code);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Procedure"/> class.
    /// </summary>
    /// <param name="adm1ExtCode">An extended ADM1 code.</param>
    /// <param name="data">Some binary image data.</param>
    protected Procedure ( EibAdm1ExtendedCodes adm1ExtCode, byte [] data )
    {
      _procedureData.Initialize ();
      // Byte 0 is the extended marker 0xF0 (ADM1_Extended), and byte 1 holds the extended code.
      // The payload therefore starts at byte 2, so at most 14 payload bytes fit in the 16-byte
      // record. Any further payload bytes are dropped without notice.
      _procedureData [ 0 ] = (byte) EibAdm1Codes.ADM1_Extended; //= this tells the interpreter that it is an extended code
      _procedureData [ 1 ] = (byte) adm1ExtCode;
      CopyDataWithTargetOffset ( data, _procedureData, 2 );
    }

    #endregion

    /// <summary>
    /// Returns a text representation of a <see cref="Procedure"/>.
    /// </summary>
    public override string ToString ()
    {
      // The text comes from ProcedureTextBuilder. EibAdm1ExtendedCode uses it in its exception
      // message.
      return ProcedureTextBuilder.GetTextFor ( this );
    }

    #region Create...

    #region general

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_End procedure.
    /// </summary>
    public static Procedure CreateEndProcedure ()
    {
      return new Procedure ( EibAdm1Codes.ADM1_End );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Start procedure.
    /// </summary>
    public static Procedure CreateStartProcedure ()
    {
      return new Procedure ( EibAdm1Codes.ADM1_Start );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Unload procedure.
    /// </summary>
    /// <param name="stateMachineIndex">The state-machine index.</param>
    public static Procedure CreateUnloadProcedure ( byte stateMachineIndex )
    {
      byte [] buffer = new byte [ 1 ];
      UInt32 uiStateMachineIndex = (UInt32) stateMachineIndex;
      // The state-machine index goes in the high nibble and the Unload code (4) in the low nibble.
      // Example: index 2 gives 0x24. An index of 16 or more gives a value above 255, and
      // Convert.ToByte then throws an OverflowException.
      uint data = uiStateMachineIndex << 4 | 4 ; 
      buffer [ 0 ] = Convert.ToByte ( data );
      // The raw constructor is used because the code is already packed into byte 0.
      return new Procedure ( buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypeUnload procedure.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    public static Procedure CreateObjectTypeUnloadProcedure ( ushort objectType, byte occurrence )
    {
      byte [] buffer = new byte [ 3 ];
      // Object type as 2 big-endian bytes, followed by the occurrence. Example: 0x0102 with
      // occurrence 3 gives 01 02 03 after the 0xF0 marker and the extended code.
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypeUnload, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Load procedure.
    /// </summary>
    /// <param name="stateMachineIndex">The state-machine index.</param>
    public static Procedure CreateLoadProcedure ( byte stateMachineIndex )
    {
      byte [] buffer = new byte [ 1 ];
      UInt32 uiStateMachineIndex = (UInt32) stateMachineIndex;
      // Load code 1 goes in the low nibble and the index in the high nibble. Example: index 5
      // gives 0x51. An index of 16 or more throws an OverflowException.
      uint data = uiStateMachineIndex << 4 | 1 ; 
      buffer [ 0 ] = Convert.ToByte ( data );
      return new Procedure ( buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypeLoad procedure.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    public static Procedure CreateObjectTypeLoadProcedure ( ushort objectType, byte occurrence )
    {
      byte [] buffer = new byte [ 3 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypeLoad, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_LoadCompleted procedure.
    /// </summary>
    /// <param name="stateMachineIndex">The state-machine index.</param>
    public static Procedure CreateLoadCompletedProcedure ( byte stateMachineIndex )
    {
      byte [] buffer = new byte [ 1 ];
      UInt32 uiStateMachineIndex = (UInt32) stateMachineIndex;
      // LoadCompleted code 2 goes in the low nibble. Example: index 3 gives 0x32. EibAdm1Code masks
      // the index away, so this record reads back as ADM1_LoadCompleted.
      uint data = uiStateMachineIndex << 4 | 2 ; 
      buffer [ 0 ] = Convert.ToByte ( data );
      return new Procedure ( buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypeLoadCompleted procedure.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    public static Procedure CreateObjectTypeLoadCompletedProcedure ( ushort objectType, byte occurrence )
    {
      byte [] buffer = new byte [ 3 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypeLoadCompleted, buffer );
    }

    #endregion

    #region Segments

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the ABS_ADM1_DATA segment type.
    /// </summary>
    public static Procedure CreateAbsDataSegmentProcedure ( byte stateMachineIndex, ushort startAddress, ushort endAddress, byte accessAttribute, byte memoryType, byte segmentFlags )
    {
      byte [] buffer = new byte [ 10 ];
      // Segment code 3 goes in the low nibble. The shift of zero contributes nothing, so the value
      // is 3 before the index is added.
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      // The index fills the high nibble. Example: index 1 gives byte 0 = 0x13. An index of 16 or
      // more throws an OverflowException in Convert.ToByte.
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );
      // Byte 1 selects the segment type, and byte 2 is reserved and kept zero. The addresses that
      // follow are big-endian 16-bit values.
      buffer [ 1 ] = 0; //ABS_ADM1_DATA
      buffer [ 2 ] = 0; //empty Reserved-Byte
      // Example: startAddress 0x1234 and endAddress 0x1FFF give the bytes 12 34 1F FF.
      buffer [ 3 ] = (byte) ( startAddress >> 8 );
      buffer [ 4 ] = (byte) ( startAddress & 0xff );
      buffer [ 5 ] = (byte) ( endAddress >> 8 );
      buffer [ 6 ] = (byte) ( endAddress & 0xff );
      buffer [ 7 ] = accessAttribute;
      buffer [ 8 ] = memoryType;
      buffer [ 9 ] = segmentFlags;

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the ABS_ADM1_STACK segment type.
    /// </summary>
    public static Procedure CreateAbsStackSegmentProcedure ( byte stateMachineIndex, ushort startAddress, ushort endAddress, byte accessAttribute, byte memoryType, byte segmentFlags )
    {
      byte [] buffer = new byte [ 10 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );
      // Segment type 1 (stack). The rest of the layout is the same as the data segment.
      buffer [ 1 ] = 1; //ABS_ADM1_STACK
      buffer [ 2 ] = 0; //empty Reserved-Byte
      buffer [ 3 ] = (byte) ( startAddress >> 8 );
      buffer [ 4 ] = (byte) ( startAddress & 0xff );
      buffer [ 5 ] = (byte) ( endAddress >> 8 );
      buffer [ 6 ] = (byte) ( endAddress & 0xff );
      buffer [ 7 ] = accessAttribute;
      buffer [ 8 ] = memoryType;
      buffer [ 9 ] = segmentFlags;

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the ADM1_STACK_PEI_SEGMENT segment type.
    /// </summary>
    public static Procedure CreateRelativeSegmentProcedure ( byte stateMachineIndex, UInt32 length, byte mode, byte fillByte )
    {
      byte [] buffer = new byte [ 9 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );
      // Segment type 11. In this type the 16-bit address fields are replaced by a 32-bit length.
      buffer [ 1 ] = 11; //REL_ADM1_PEI
      buffer [ 2 ] = 0; //empty Reserved-Byte
      // The length is written as 4 big-endian bytes. Example: 0x00012345 gives 00 01 23 45.
      buffer [ 3 ] = (byte) ( ( length >> 24 ) & 0xff); //  byte 1
      buffer [ 4 ] = (byte) ( ( length >> 16 ) & 0xff); //  byte 2
      buffer [ 5 ] = (byte) ( ( length >> 8 ) & 0xff);  //  byte 3
      buffer [ 6 ] = (byte) ( ( length & 0xff ) ); //       byte 4
      buffer [ 7 ] = mode;
      buffer [ 8 ] = fillByte;

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the EIB_ADM1_TASK_SEGMENT segment type.
    /// </summary>
    public static Procedure CreateTaskSegmentProcedure ( byte stateMachineIndex, ushort entry, byte peiType, ushort manufacturerID, ushort deviceType, byte version )
    {
      byte [] buffer = new byte [ 11 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );	
      // Segment type 2. Entry, manufacturerID and deviceType are each written as 2 big-endian
      // bytes, with peiType between entry and manufacturerID and version last. The total is 11
      // bytes.
      buffer [ 1 ] = 2; //EIB_ADM1_TASK_SEGMENT
      buffer [ 2 ] = 0; //empty Reserved-Byte
      buffer [ 3 ] = (byte) ( ( entry >> 8 ) & 0xff );  //   ushort 1
      buffer [ 4 ] = (byte) ( entry  & 0xff );		 //       ushort 2
      buffer [ 5 ] = peiType;
      buffer [ 6 ] = (byte) ( ( manufacturerID >> 8 ) & 0xff );  //       ushort 1
      buffer [ 7 ] = (byte) ( manufacturerID  & 0xff );	 //           ushort 2
      buffer [ 8 ] = (byte) ( ( deviceType >> 8 ) & 0xff );      //       ushort 1
      buffer [ 9 ] = (byte) ( deviceType  & 0xff );	 //               ushort 2
      buffer [ 10] = version;

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the EIB_ADM1_TASK_POINTER_SEGMENT segment type.
    /// </summary>
    public static Procedure CreateTaskPointerProcedure ( byte stateMachineIndex, ushort initEntry, ushort saveEntry, ushort serialPeiHandlerEntry )
    {
      byte [] buffer = new byte [ 9 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );	
      // Segment type 3. Three 16-bit big-endian entry addresses follow the reserved byte.
      buffer [ 1 ] = 3; //EIB_ADM1_TASK_POINTER_SEGMENT
      buffer [ 2 ] = 0; //empty Reserved-Byte
      buffer [ 3 ] = (byte) ( ( initEntry >> 8 ) & 0xff );  
      buffer [ 4 ] = (byte) ( initEntry  & 0xff );		 
      buffer [ 5 ] = (byte) ( ( saveEntry >> 8 ) & 0xff );  
      buffer [ 6 ] = (byte) ( saveEntry  & 0xff );		 
      buffer [ 7 ] = (byte) ( ( serialPeiHandlerEntry >> 8 ) & 0xff );  
      buffer [ 8 ] = (byte) ( serialPeiHandlerEntry  & 0xff );	 

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the EIB_ADM1_TASK_CONTROL1_SEGMENT segment type.
    /// </summary>
    public static Procedure CreateTaskControl1Procedure ( byte stateMachineIndex, ushort ioPointer, byte count )
    {
      byte [] buffer = new byte [ 6 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );	
      // Segment type 4. The I/O pointer is written big-endian and followed by a one-byte count.
      buffer [ 1 ] = 4; //EIB_ADM1_TASK_CONTROL1_SEGMENT
      buffer [ 2 ] = 0; //empty Reserved-Byte
      buffer [ 3 ] = (byte) ( ( ioPointer >> 8 ) & 0xff );  
      buffer [ 4 ] = (byte) ( ioPointer  & 0xff );		 
      buffer [ 5 ] = count; 

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Segment procedure of the EIB_ADM1_TASK_CONTROL2_SEGMENT segment type.
    /// </summary>
    public static Procedure CreateTaskControl2Procedure ( byte stateMachineIndex, ushort callback, ushort coTable, ushort addressSegment0, ushort addressSegment1 )
    {
      byte [] buffer = new byte [ 11 ];
      UInt32 uiSegment = (uint) 0 << 4 | 3;
      UInt32 uiStmIndex;
      uiStmIndex = (uint) stateMachineIndex << 4;
      uiSegment = uiSegment | uiStmIndex;

      buffer [ 0 ] = Convert.ToByte ( uiSegment );	
      // Segment type 5. Four 16-bit big-endian addresses follow, and the record uses 12 of its 16
      // bytes.
      buffer [ 1 ] = 5; //EIB_ADM1_TASK_CONTROL2_SEGMENT
      buffer [ 2 ] = 0; //empty Reserved-Byte
      buffer [ 3 ] = (byte) ( ( callback >> 8 ) & 0xff ); 
      buffer [ 4 ] = (byte) ( callback  & 0xff );		
      buffer [ 5 ] = (byte) ( ( coTable >> 8 ) & 0xff );  
      buffer [ 6 ] = (byte) ( coTable  & 0xff );	
      buffer [ 7 ] = (byte) ( ( addressSegment0 >> 8 ) & 0xff );  
      buffer [ 8 ] = (byte) ( addressSegment0  & 0xff );	
      buffer [ 9 ] = (byte) ( ( addressSegment1 >> 8 ) & 0xff );  
      buffer [ 10 ] = (byte) ( addressSegment1  & 0xff );	

      Procedure procedure = new Procedure ( buffer );
      return procedure;
    }

    #endregion

    #region ADM1_Segment_ObjLen

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypeSegment procedure containing an ADM1_Segment_ObjLen with ADM1_Extended code.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="length">The object memory length.</param>
    public static Procedure CreateObjectTypeMaxLengthProcedure ( ushort objectType, byte occurrence, ushort length )
    {
      byte [] buffer = new byte [ 6 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      // Value 10 selects the object-length form. It is followed by the length as 2 big-endian
      // bytes.
      buffer [ 3 ] = 10; //= ADM1_Segment_ObjLen
      buffer [ 4 ] = (byte) ( length >> 8 );
      buffer [ 5 ] = (byte) ( length & 0xff );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypeSegment, buffer );
    }

    #endregion

    #region ADM1_(Compare)(Write)(Verify)_Property(Direct)

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropWriteDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreatePropWriteDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data )
    {
      // The payload buffer is 15 bytes because the constructor puts the code in front of it. Data
      // starts at payload byte 5, which is record byte 6.
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      buffer [ 2 ] = (byte) ( ( start >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( start & 0xff );
      // The count byte is the data length, capped at 16 minus 6 = 10, the record bytes from byte 6.
      // A null data array throws before anything is copied.
      buffer [ 4 ] = GetDataCount ( data, 6 );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropWrite, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropWriteDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write.</param>
    /// <param name="count">The number of array elements.</param>
    public static Procedure CreatePropWriteDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      // Only bits 8 to 11 of start and count are kept, so both are limited to 12 bits (0 to 4095).
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );

      buffer [ 2 ] = (byte) ( byCount & 0x0f );
      // The shared byte holds the high nibble of count in its upper half and the high nibble of
      // start in its lower half. The low bytes of start and count follow. Example: start 0x123 and
      // count 0x045 give 01 23 45.
      buffer [ 2 ] = (byte) ( buffer [ 2 ] << 4 | byStart & 0x0f );
      buffer [ 3 ] = (byte) ( start & 0xff );
      buffer [ 4 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropWrite, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropWrite1 procedure containing an ADM1_PropWriteDirect_1_Property with ADM1_Extended code.
    /// This is for writing scalar properties only.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreateObjectTypeScalarPropWriteDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, byte [] data )
    {
      // Scalar form. Object type, occurrence and property id come first, and then the value bytes
      // at payload offset 4. No count byte is written.
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      CopyDataWithTargetOffset ( data, buffer, 4 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropWrite1, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropCompare1 procedure containing an ADM1_PropCompareDirect_1_Property with ADM1_Extended code.
    /// This is for comparing scalar properties only.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="data">The data to compare.</param>
    public static Procedure CreateObjectTypeScalarPropCompareDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      CopyDataWithTargetOffset ( data, buffer, 4 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropCompare1, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropWrite2 procedure containing an ADM1_PropWriteDirect_2_Property with ADM1_Extended code.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write.</param>
    /// <param name="count">The length.</param>
    public static Procedure CreateObjectTypePropWriteDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, ushort start, byte [] data, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );
      // Same 12-bit packing as the indexed form, shifted by two bytes to make room for the object
      // type. Example: start 0x001 and count 0x102 give 10 01 02.
      buffer [ 4 ] = (byte) ( byCount & 0x0f );
      buffer [ 4 ] = (byte) ( buffer [ 4 ] << 4 | byStart & 0x0f );
      buffer [ 5 ] = (byte) ( start & 0xff );
      buffer [ 6 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 7 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropWrite2, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropCompare2 procedure containing an ADM1_PropCompareDirect_2_Property with ADM1_Extended code.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to compare.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to compare.</param>
    /// <param name="count">The length.</param>
    public static Procedure CreateObjectTypePropCompareDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, ushort start, byte [] data, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );
      buffer [ 4 ] = (byte) ( byCount & 0x0f );
      buffer [ 4 ] = (byte) ( buffer [ 4 ] << 4 | byStart & 0x0f );
      buffer [ 5 ] = (byte) ( start & 0xff );
      buffer [ 6 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 7 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropCompare2, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropWriteVerifyDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write and verify.</param>
    public static Procedure CreatePropWriteVerifyDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      buffer [ 2 ] = (byte) ( ( start >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( start & 0xff );
      buffer [ 4 ] = GetDataCount ( data, 6 );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropWriteVerify, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropWriteVerifyDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write and verify.</param>
    /// <param name="count">The count.</param>
    public static Procedure CreatePropWriteVerifyDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );

      buffer [ 2 ] = (byte) ( byCount & 0x0f );
      buffer [ 2 ] = (byte) ( buffer [ 2 ] << 4 | byStart & 0x0f );
      buffer [ 3 ] = (byte) ( start & 0xff );
      buffer [ 4 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropWriteVerify, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropWriteVerify1 procedure containing an ADM1_PropWriteVerifyDirect_1_Property with ADM1_Extended code.
    /// This is for writing and verifying scalar properties only.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="data">The data to write and verify.</param>
    public static Procedure CreateObjectTypeScalarPropWriteVerifyDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      CopyDataWithTargetOffset ( data, buffer, 4 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropWriteVerify1, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypePropWriteVerify2 procedure containing an ADM1_PropWriteVerifyDirect_2_Property with ADM1_Extended code.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to write.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data to write and verify.</param>
    /// <param name="count">The length.</param>
    public static Procedure CreateObjectTypePropWriteVerifyDirectProcedure ( ushort objectType, byte occurrence, byte propertyID, ushort start, byte [] data, ushort count)
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( objectType >> 8 );
      buffer [ 1 ] = (byte) ( objectType & 0xff );
      buffer [ 2 ] = occurrence;
      buffer [ 3 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );

      buffer [ 4 ] = (byte) ( byCount & 0x0f );
      buffer [ 4 ] = (byte) ( buffer [ 4 ] << 4 | byStart & 0x0f );
      buffer [ 5 ] = (byte) ( start & 0xff );
      buffer [ 6 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 7 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ObjTypePropWriteVerify2, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropCompareDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to compare.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data.</param>
    public static Procedure CreatePropCompareDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      buffer [ 2 ] = (byte) ( ( start >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( start & 0xff );
      buffer [ 4 ] = GetDataCount ( data, 6 );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropCompare, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_PropCompareDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to compare.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="data">The data..</param>
    /// <param name="count">The count.</param>
    public static Procedure CreatePropCompareDirectProcedure ( byte objectIndex, byte propertyID, ushort start, byte [] data, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = objectIndex;
      buffer [ 1 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );

      buffer [ 2 ] = (byte) ( byCount & 0x0f );
      buffer [ 2 ] = (byte) ( buffer [ 2 ] << 4 | byStart & 0x0f );
      buffer [ 3 ] = (byte) ( start & 0xff );
      buffer [ 4 ] = (byte) ( count & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 5 );
      return new Procedure ( EibAdm1Codes.ADM1_PropCompare, buffer );
    }

    #endregion

    #region ADM1_LoadImage___Property

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_LoadImageProp procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to copy to the load image.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="count">The number of array elements to copy.</param>
    public static Procedure CreateLoadImagePropertyProcedure ( byte objectIndex, byte propertyID, ushort start, byte count )
    {
      // This buffer is a full 16 bytes, but the extended constructor copies only 14 of them. That
      // still includes all six bytes set here.
      byte [] buffer = new byte [ MaxProcedureLength ];
      // The first payload byte selects the load-image source. The value 4 is paired here with an
      // object index and property id.
      buffer [ 0 ] = 4;
      buffer [ 1 ] = objectIndex;
      buffer [ 2 ] = propertyID;
      buffer [ 3 ] = (byte) ( ( start >> 8 ) & 0xff );
      buffer [ 4 ] = (byte) ( start & 0xff );
      // Count is a single byte in this form, so at most 255 elements can be requested.
      buffer [ 5 ] = count;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_LoadImage, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ObjTypeLoadImageProp procedure containing an ADM1_LoadImageProp with ADM1_Extended code.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="objectType">The object type.</param>
    /// <param name="occurrence">The occurrence within a device.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to copy to the load image.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="count">The number of array elements to copy.</param>
    public static Procedure CreateObjectTypeLoadImagePropertyProcedure ( ushort objectType, byte occurrence, byte propertyID, ushort start, ushort count )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      // Written through ADM1_Extended, so the record reads 0xF0, then ADM1_LoadImage, and then
      // the object type.
      buffer [ 0 ] = (byte) EibAdm1ExtendedCodes.ADM1_LoadImage;
      buffer [ 1 ] = (byte) ( objectType >> 8 );
      buffer [ 2 ] = (byte) ( objectType & 0xff );
      buffer [ 3 ] = occurrence;
      buffer [ 4 ] = propertyID;
      byte byStart = (byte) ( start >> 8 );
      byte byCount = (byte) ( count >> 8 );
      // Same 12-bit start/count packing as the property write procedures.
      buffer [ 5 ] = (byte) ( byCount & 0x0f );
      buffer [ 5 ] = (byte) ( buffer [ 5 ] << 4 | byStart & 0x0f );
      buffer [ 6 ] = (byte) ( start & 0xff );
      buffer [ 7 ] = (byte) ( count & 0xff );

      return new Procedure ( EibAdm1Codes.ADM1_Extended, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_LoadImageApp procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="start">The index of the first array element in the property to copy to the load image.
    /// For scalar properties, where the property is a single element, this must be set to 1.
    /// In order to get the last array element, this must be set to DOWNLOADER_ARRAY_LAST as specified in EIB_PEI.h.
    /// In order to get all array elements, this must be set to DOWNLOADER_ARRAY_ALL as specified in EIB_PEI.h.
    /// In some calls (most notably Get calls), the size of the result is unknown by the caller. In that case, they should start with a
    /// ‘count’ of 32 bytes. With that, in most cases, the whole reply can be passed back in one reply. If the reply was greater than
    /// 32 bytes, it can be used as information for the size of the next call.</param>
    /// <param name="count">The number of array elements to copy.</param>
    public static Procedure CreateLoadImageAppPropertyProcedure ( byte objectIndex, byte propertyID, ushort start, byte count )
    {
      byte [] buffer = new byte [ MaxProcedureLength ];
      // Selector value 5 with an object index and property id.
      buffer [ 0 ] = 5;
      buffer [ 1 ] = objectIndex;
      buffer [ 2 ] = propertyID;
      buffer [ 3 ] = (byte) ( ( start >> 8 ) & 0xff );
      buffer [ 4 ] = (byte) ( start & 0xff );
      buffer [ 5 ] = count;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_LoadImage, buffer );
    }

    #endregion

    #region ADM1_(Compare)(Write)(Verify)(Direct)

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Write procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteProcedure ( UInt16 startAddress, UInt16 endAddress )
    {
      byte [] buffer = new byte [ 4 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );
      return new Procedure ( EibAdm1Codes.ADM1_Write, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteVerify procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteVerifyProcedure ( UInt16 startAddress, UInt16 endAddress)
    {
      byte [] buffer = new byte [ 4 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );
      return new Procedure ( EibAdm1Codes.ADM1_WriteVerify, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteDirect procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreateWriteDirectProcedure ( UInt16 startAddress, UInt16 endAddress, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 4 );

      return new Procedure ( EibAdm1Codes.ADM1_WriteDirect, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_CompareDirect procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="data">The data to compare.</param>
    public static Procedure CreateCompareDirectProcedure ( UInt16 startAddress, UInt16 endAddress, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );
      CopyDataWithTargetOffset ( data, buffer, 4 );

      return new Procedure ( EibAdm1Codes.ADM1_CompareDirect, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteUserMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteUserMemProcedure ( uint startAddress, uint endAddress )
    {
      byte [] buffer = new byte [ 6 ];
      // Bytes 0 and 1 hold bits 0 to 15 of each address, written big-endian.
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      // Byte 4 packs bits 16 to 19 of both addresses, with start in the upper nibble and end in
      // the lower one. Example: start 0x12345 and end 0x1ABCD give 23 45 AB CD 11. Bits above 19
      // are dropped. Byte 5 stays zero.
      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | ( endAddress >> 16 ) & 0x0F );
      return new Procedure ( EibAdm1Codes.ADM1_WriteUserMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteVerifyUserMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteVerifyUserMemProcedure ( uint startAddress, uint endAddress )
    {
      byte [] buffer = new byte [ 6 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | ( endAddress >> 16 ) & 0x0F );
      return new Procedure ( EibAdm1Codes.ADM1_WriteVerifyUserMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteDirectUserMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreateWriteDirectUserMemProcedure ( uint startAddress, uint endAddress, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      // In this direct form, only the low 16 bits of each address are written. Data follows at
      // payload byte 4.
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );
      CopyDataWithTargetOffset ( data, buffer, 4 );

      return new Procedure ( EibAdm1Codes.ADM1_WriteDirectUserMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_CompareDirectUserMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="data">The data to compare.</param>
    public static Procedure CreateCompareDirectUserMemProcedure ( uint startAddress, uint endAddress, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );
      CopyDataWithTargetOffset ( data, buffer, 4 );

      return new Procedure ( EibAdm1Codes.ADM1_CompareDirectUserMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteRelMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="objectIndex">The object instance index.</param>
    public static Procedure CreateWriteRelMemProcedure ( uint startAddress, uint endAddress, byte objectIndex )
    {
      byte [] buffer = new byte [ 8 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      // Same 20-bit address packing as the user-memory procedures. The object index follows in
      // byte 5.
      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | ( endAddress >> 16 ) & 0x0F );
      buffer [ 5 ] = objectIndex;
      // The constant 0x07 goes in byte 6. Byte 7 stays zero.
      buffer [ 6 ] = 0x07; // bitmask

      return new Procedure ( EibAdm1Codes.ADM1_WriteRelMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteVerifyRelMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="objectIndex">The object instance index.</param>
    public static Procedure CreateWriteVerifyRelMemProcedure ( uint startAddress, uint endAddress, byte objectIndex )
    {
      byte [] buffer = new byte [ 8 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | ( endAddress >> 16 ) & 0x0F );
      buffer [ 5 ] = objectIndex;
      buffer [ 6 ] = 0x07; // bitmask

      return new Procedure ( EibAdm1Codes.ADM1_WriteVerifyRelMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteDirectRelMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreateWriteDirectRelMemProcedure ( uint startAddress, uint endAddress, byte objectIndex, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | ( endAddress >> 16 ) & 0x0F );
      buffer [ 5 ] = objectIndex;
      buffer [ 6 ] = 0x07; // bitmask
      // Data starts after the 7-byte header, so up to 8 bytes fit in the record (16 - 1 - 7).
      CopyDataWithTargetOffset ( data, buffer, 7 );

      return new Procedure ( EibAdm1Codes.ADM1_WriteDirectRelMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_CompareDirectRelMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="data">The data to compare.</param>
    public static Procedure CreateCompareDirectRelMemProcedure ( uint startAddress, uint endAddress, byte objectIndex, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( startAddress & 0xFF );
      buffer [ 2 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( endAddress & 0xFF );

      buffer [ 4 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | (byte) ( endAddress >> 16 ) & 0x0F );
      buffer [ 5 ] = objectIndex;
      buffer [ 6 ] = 0x07; // bitmask
      CopyDataWithTargetOffset ( data, buffer, 7 );

      return new Procedure ( EibAdm1Codes.ADM1_CompareDirectRelMem, buffer );
    }

    #endregion

    #region ADM1_LoadImageMemory

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_LoadImageMemory procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateLoadImageMemoryProcedure ( uint startAddress, uint endAddress )
    {
      byte [] buffer = new byte [ 5 ];
      // Selector 0 with plain 16-bit big-endian addresses.
      buffer [ 0 ] = 0;
      buffer [ 1 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 2 ] = (byte) ( startAddress & 0xFF );
      buffer [ 3 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 4 ] = (byte) ( endAddress & 0xFF );

      return new Procedure ( EibAdm1ExtendedCodes.ADM1_LoadImage, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_LoadImageUserMemory procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateLoadImageUserMemoryProcedure ( uint startAddress, uint endAddress )
    {
      byte [] buffer = new byte [ 7 ];
      // Selector 3 with 20-bit addresses. Byte 5 holds the nibbles for bits 16 to 19, start above
      // end.
      buffer [ 0 ] = 3;
      buffer [ 1 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 2 ] = (byte) ( startAddress & 0xFF );
      buffer [ 3 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 4 ] = (byte) ( endAddress & 0xFF );

      buffer [ 5 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | (byte) ( endAddress >> 16 ) & 0x0F );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_LoadImage, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_LoadImageRelMemory procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="objectIndex">The object instance index.</param>
    public static Procedure CreateLoadImageRelMemoryProcedure ( uint startAddress, uint endAddress, byte objectIndex )
    {
      byte [] buffer = new byte [ 9 ];
      // Selector 3 as for user memory, followed by the object index and the constant 0x07.
      buffer [ 0 ] = 3;
      buffer [ 1 ] = (byte) ( ( startAddress & 0xFF00 ) >> 8 );
      buffer [ 2 ] = (byte) ( startAddress & 0xFF );
      buffer [ 3 ] = (byte) ( ( endAddress & 0xFF00 ) >> 8 );
      buffer [ 4 ] = (byte) ( endAddress & 0xFF );

      buffer [ 5 ] = (byte) ( ( ( startAddress >> 16 ) & 0x0F ) << 4 | (byte) ( endAddress >> 16 ) & 0x0F );
      buffer [ 6 ] = objectIndex;
      buffer [ 7 ] = 0x07; // bitmask

      return new Procedure ( EibAdm1ExtendedCodes.ADM1_LoadImage, buffer );
    }

    #endregion

    #region ADM1_LCSLAVE

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteVerifyLCSlaveMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteVerifyLCSlaveMemProcedure ( ushort startAddress, ushort endAddress )
    {
      byte [] buffer = new byte [ 4 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );

      return new Procedure ( EibAdm1Codes.ADM1_WriteVerifyLCSlaveMem, buffer );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteDirectLCSlaveMem procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    /// <param name="data">The data to write.</param>
    public static Procedure CreateWriteDirectLCSlaveMemProcedure ( ushort startAddress, ushort endAddress, byte [] data )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );

      CopyDataWithTargetOffset ( data, buffer, 4 );
      return new Procedure ( EibAdm1Codes.ADM1_WriteDirectLCSlaveMem, buffer );
    }

    #endregion

    #region ADM1_LCFILTERTABLE

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_WriteVerifyLCFilterTable procedure.
    /// </summary>
    /// <param name="startAddress">The start address.</param>
    /// <param name="endAddress">The end address.</param>
    public static Procedure CreateWriteVerifyLCFilterTableProcedure ( ushort startAddress, ushort endAddress )
    {
      byte [] buffer = new byte [ 4 ];
      buffer [ 0 ] = (byte) ( ( startAddress >> 8 ) & 0xff );
      buffer [ 1 ] = (byte) ( startAddress & 0xff );
      buffer [ 2 ] = (byte) ( ( endAddress >> 8 ) & 0xff );
      buffer [ 3 ] = (byte) ( endAddress & 0xff );

      return new Procedure ( EibAdm1Codes.ADM1_WriteVerifyLCFilterTable, buffer );
    }

    #endregion

    #region Other

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Connect procedure.
    /// </summary>
    public static Procedure CreateConnectProcedure ()
    {
      return new Procedure ( EibAdm1Codes.ADM1_Connect );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Disconnect procedure.
    /// </summary>
    public static Procedure CreateDisconnectProcedure ()
    {
      return new Procedure ( EibAdm1Codes.ADM1_Disconnect );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Restart procedure.
    /// </summary>
    public static Procedure CreateRestartProcedure ()
    {
      return new Procedure ( EibAdm1Codes.ADM1_Restart );
    }

    /// <summary>
    /// Creates an <see cref="Procedure"/> object containing an ADM1_Delay procedure.
    /// </summary>
    /// <param name="milliseconds">The delay in milliseconds.</param>
    public static Procedure CreateDelayProcedure ( ushort milliseconds )
    {
      byte [] buffer = new byte [ 2 ];
      // Delay as big-endian milliseconds. Example: 500 gives 01 F4. The maximum is 65535.
      buffer [ 0 ] = (byte) ( ( milliseconds & 0xFF00 ) >> 8 );
      buffer [ 1 ] = (byte) ( milliseconds & 0xFF );

      return new Procedure ( EibAdm1Codes.ADM1_Delay, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_EnableSegmentWrite procedure.
    /// </summary>
    /// <param name="enable">Enables or disables the ADM1 segment memory write.</param>
    public static Procedure CreateEnableSegmentWriteProcedure ( bool enable )
    {
      byte [] buffer = new byte [ 1 ];
      // Convert.ToByte turns true into 1 and false into 0.
      buffer [ 0 ] = Convert.ToByte ( enable );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_EnableSegmentWrite, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_EnableVerifyOnWriteDirect procedure.
    /// </summary>
    /// <param name="enable">Enables or disables the verification of written data.</param>
    public static Procedure CreateEnableVerifyOnWriteDirectProcedure ( bool enable )
    {
      byte [] buffer = new byte [ 1 ];
      buffer [ 0 ] = Convert.ToByte ( enable );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_EnableVerifyOnWriteDirect, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_EnableOptimisticWrite procedure.
    /// </summary>
    /// <param name="enable">Enables or disables the optimistic write.</param>
    public static Procedure CreateEnableOptimisticWriteProcedure ( bool enable )
    {
      byte [] buffer = new byte [ 1 ];
      buffer [ 0 ] = Convert.ToByte ( enable );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_EnableOptimisticWrite, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_EnableMemoryAutoVerify procedure.
    /// </summary>
    /// <param name="enable">Enables or disables an old write-on-the-fly setting.</param>
    public static Procedure CreateEnableMemoryAutoVerifyProcedure ( bool enable )
    {
      byte [] buffer = new byte [ 1 ];
      buffer [ 0 ] = Convert.ToByte ( enable );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_EnableMemoryAutoVerify, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_MapError procedure.
    /// </summary>
    /// <param name="adm1Code">The origin ADM1 code (ADM1_[CompareDirect, WriteDirect, Prop, PropCompare or PropWrite]).</param>
    /// <param name="original">The original address or the original stateMachineIndex/propertyIDCompound.</param>
    /// <param name="mapped">The mapped address or the mapped stateMachineIndex/propertyIDCompound.</param>
    public static Procedure CreateMapErrorProcedure ( EibAdm1Codes adm1Code, uint original, uint mapped )
    {
      byte [] buffer = new byte [ 12 ];
      // Byte 0 is the code whose errors are mapped, and bytes 1 to 3 are reserved zeros. Two
      // 32-bit big-endian values follow. Example: original 0x00001234 gives 00 00 12 34.
      buffer [ 0 ] = (byte) adm1Code;
      buffer [ 1 ] = 0;
      buffer [ 2 ] = 0;
      buffer [ 3 ] = 0;
      buffer [ 4 ] = (byte) ( ( original & 0xFF000000 ) >> 24 );
      buffer [ 5 ] = (byte) ( ( original & 0x00FF0000 ) >> 16 );
      buffer [ 6 ] = (byte) ( ( original & 0x0000FF00 ) >> 8 );
      buffer [ 7 ] = (byte) ( original & 0x000000FF );
      buffer [ 8 ] = (byte) ( ( mapped & 0xFF000000 ) >> 24 );
      buffer [ 9 ] = (byte) ( ( mapped & 0x00FF0000 ) >> 16 );
      buffer [ 10 ] = (byte) ( ( mapped & 0x0000FF00 ) >> 8 );
      buffer [ 11 ] = (byte) ( mapped & 0x000000FF );
      // The 12-byte payload after the two-byte extended header fills 14 of the 16 bytes.
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_MapError, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ProgressText procedure.
    /// </summary>
    /// <param name="idText">An identifier of a progress text to set. The id must be between 0 and 255 - specified by WELROTRO.</param>
    public static Procedure CreateProgressTextProcedure ( ProgressTextId idText )
    {
      // The enum value is widened to uint. Example: TextId_Programming (0x6F) is sent as 00 00 00
      // 6F.
      return CreateProgressTextProcedure ( (uint) idText );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ProgressText procedure.
    /// </summary>
    /// <param name="idText">An identifier of a progress text to set. The id must be between 0 and 255 - specified by WELROTRO.</param>
    public static Procedure CreateProgressTextProcedure ( uint idText )
    {
      byte [] buffer = new byte [ 4 ];
      // The id is written as 4 big-endian bytes. For ids from 0 to 255, the first three bytes are
      // zero.
      buffer [ 0 ] = (byte) ( ( idText & 0xFF000000 ) >> 24 );
      buffer [ 1 ] = (byte) ( ( idText & 0x00FF0000 ) >> 16 );
      buffer [ 2 ] = (byte) ( ( idText & 0x0000FF00 ) >> 8 );
      buffer [ 3 ] = (byte) ( idText & 0x000000FF );

      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ProgressText, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_InvokeFunctionProp procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    public static Procedure CreateInvokeFunctionPropProcedure ( byte objectIndex, byte propertyID )
    {
      byte [] buffer = new byte [ 3 ];
      // The constant 4 comes before the object index and property id, as in the load-image
      // property form.
      buffer [ 0 ] = 4;
      buffer [ 1 ] = objectIndex;
      buffer [ 2 ] = propertyID;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_InvokeFunctionProp, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ReadFunctionProp procedure.
    /// If the procedure is executed the generated bigEndian result has to be parsed with a BigEndianReader in order to get the data in the correct order.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    public static Procedure CreateReadFunctionPropProcedure ( byte objectIndex, byte propertyID )
    {
      byte [] buffer = new byte [ 3 ];
      buffer [ 0 ] = 4;
      buffer [ 1 ] = objectIndex;
      buffer [ 2 ] = propertyID;
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ReadFunctionProp, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_InvokeFunctionPropDirect procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="data">The input data to the function property.</param>
    public static Procedure CreateInvokeFunctionPropDirectProcedure ( byte objectIndex, byte propertyID, byte [] data )
    {
      // The buffer is 14 bytes, which is exactly the space after the extended header.
      byte [] buffer = new byte [ MaxProcedureLength - 2 ];
      buffer [ 0 ] = 4;
      buffer [ 1 ] = objectIndex;
      buffer [ 2 ] = propertyID;
      // Data starts at payload byte 4, which is record byte 6: the count is capped at 16 minus 6 = 10.
      buffer [ 3 ] = GetDataCount ( data, 6 );
      CopyDataWithTargetOffset ( data, buffer, 4 );
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_InvokeFunctionPropDirect, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_DeclarePropInfo procedure.
    /// </summary>
    /// <param name="objectIndex">The object instance index.</param>
    /// <param name="propertyID">The property identifier.</param>
    /// <param name="propertyType">The property type as specified in EIB_PEI.h .</param>
    /// <param name="maxElements">Maximum number of elements in array.</param>
    /// <param name="access">A bitwise OR combination of the values DOWNLOADER_ACCESS_INIT and DOWNLOADER_ACCESS_SAVE.</param>
    /// <param name="writeable">Whether the property can be written.</param>
    public static Procedure CreateDeclarePropertyProcedure ( byte objectIndex, byte propertyID, byte propertyType, ushort maxElements, byte access, bool writeable )
    {
      byte [] buffer = new byte [ MaxProcedureLength - 1 ];
      // The record reads 0xF0 then ADM1_DeclarePropDescr. The constant 4 follows.
      buffer [ 0 ] = (byte) EibAdm1ExtendedCodes.ADM1_DeclarePropDescr;
      buffer [ 1 ] = 4;
      buffer [ 2 ] = objectIndex;
      buffer [ 3 ] = propertyID;
      buffer [ 4 ] = propertyType;
      // Max elements is written as 2 big-endian bytes, followed by access and the writeable flag
      // (1 or 0).
      buffer [ 5 ] = (byte) ( ( maxElements >> 8 ) & 0xff );
      buffer [ 6 ] = (byte) ( maxElements & 0xff );
      buffer [ 7 ] = access;
      buffer [ 8 ] = writeable ? (byte) 1 : (byte) 0;
      return new Procedure ( EibAdm1Codes.ADM1_Extended, buffer );
    }

    /// <summary>
    /// Creates an extended <see cref="Procedure"/> object containing an ADM1_ClearCachedObjectTypes procedure.
    /// </summary>
    public static Procedure CreateClearCachedObjectTypesProcedure ()
    {
      // An empty payload leaves only the 0xF0 marker and the extended code set.
      return new Procedure ( EibAdm1ExtendedCodes.ADM1_ClearCachedObjectTypes, new byte [ 0 ] );
    }

    #endregion

    #endregion

    #region private helpers

    /// <summary>
    /// Gets the size of the data to copy into the procedure.
    /// </summary>
    /// <param name="sourceData">The data to copy.</param>
    /// <param name="offsetInProcedureData">The target data offset.</param>
    static byte GetDataCount ( byte[] sourceData, int offsetInProcedureData )
    {
      // The cap is the record length minus the given offset. Example: offset 6 gives 10. A shorter
      // array returns its own length, and an empty array returns 0.
      int targetBufferSize = (int) ( MaxProcedureLength - offsetInProcedureData );
      if (sourceData.GetLength(0) < targetBufferSize)
      {
        return (byte) sourceData.GetLength(0);
      }
      return (byte) targetBufferSize;
    }

    /// <summary>
    /// Copies binary data without causing an <see cref="System.IndexOutOfRangeException"/>.
    /// </summary>
    /// <param name="source">The data to copy.</param>
    /// <param name="target">The target array receiving the data.</param>
    /// <param name="targetOffset">The offset in the target array.</param>
    static void CopyDataWithTargetOffset ( byte [] source, byte [] target, int targetOffset )
    {
      // A null source throws here. An empty source copies nothing.
      int lengthToCopy = source.GetLength ( 0 );
      // Source bytes that do not fit after targetOffset are dropped, so an over-long input never
      // throws. An offset beyond the target length would make the copy length negative and make
      // Array.Copy throw.
      if (( target.GetLength ( 0 ) - targetOffset ) < lengthToCopy )
      {
        lengthToCopy = target.GetLength ( 0 ) - targetOffset;
      }
      Array.Copy ( source, 0, target, targetOffset, lengthToCopy );
    }

    #endregion

    #region public properties

    /// <summary>
    /// Gets the maximum length of an ADM1 procedure.
    /// </summary>
    public static UInt32 MaxProcedureLength
    {
      get
      {
        // Every buffer size and cap in this class derives from this 16.
        return 16;
      }
    }

    /// <summary>
    /// Gets the identifier of the ADM1 interpreter.
    /// </summary>
    public static Guid Adm1InterpreterClass
    {
      get
      {
        // This is the COM class id of the interpreter type, computed once when the class is
        // loaded.
        return s_adm1Interpreter;
      }
    }

    /// <summary>
    /// Gets the size of a GUID.
    /// </summary>
    static internal UInt32 SizeofInterpreterCLSID
    {
      get
      {
        return s_sizeOfCLSID;
      }
    }

    /// <summary>
    /// Size of a GUID.
    /// </summary>
    static UInt32 s_sizeOfCLSID = (UInt32) Marshal.SizeOf ( typeof ( Guid ) );

    /// <summary>
    /// The data to run an ADM1 procedure.
    /// </summary>
    public byte [] ProcedureData
    {
      get
      {
        // Returns the internal array itself, so changes made by a caller change this record.
        return this._procedureData;
      }
    }

    /// <summary>
    /// The ADM1 code that determines the procedure to perform.
    /// </summary>
    public EibAdm1Codes EibAdm1Code
    {
      get
      {
        // Records whose low nibble is 1, 2, 3 or 4 are Load, LoadCompleted, Segment and Unload
        // records, which carry the state-machine index in the high nibble. Masking recovers the code
        // whatever the index is. For example, 0x24 (Unload, index 2) reads as ADM1_Unload. Every
        // other record is decoded from the whole first byte.
        if (( this._procedureData [ 0 ] & 0x0f ) == 1 ||
           ( this._procedureData [ 0 ] & 0x0f ) == 2 ||
           ( this._procedureData [ 0 ] & 0x0f ) == 3 ||
           ( this._procedureData [ 0 ] & 0x0f ) == 4 )
        {
          return (EibAdm1Codes) ( this._procedureData [ 0 ] & 0x0f );
        }
        else if ( this._procedureData [ 0 ] == (byte) EibAdm1Codes.ADM1_Extended )
        {
          return (EibAdm1Codes) this._procedureData [ 1 ];
        }
        return (EibAdm1Codes) this._procedureData [ 0 ];
      }
    }

    /// <summary>
    /// The extended ADM1 code that determines the procedure to perform.
    /// </summary>
    /// <exception cref="System.NotSupportedException">The <see cref="Procedure"/> does not contain an extended ADM1 procedure.</exception>
    public EibAdm1ExtendedCodes EibAdm1ExtendedCode
    {
      get
      {
        // Only records whose first byte is 0xF0 carry an extended code in byte 1. Any other record
        // throws, and the message includes the ToString text.
        if ( this._procedureData[0] != (byte) EibAdm1Codes.ADM1_Extended ) 
        {
          // ToString is called while the exception is being built, so ProcedureTextBuilder must
          // handle non-extended records.
          throw new NotSupportedException ( string.Format ( "Procedure '{0}' does not have an EibAdm1ExtendedCode", this.ToString () ) );
        }
        return (EibAdm1ExtendedCodes) this._procedureData [ 1 ];
      }
    }

    #endregion

    #region public enums

    /// <summary>
    /// An ADM1 command which determines the Procedure to perform.
    /// </summary>
    public enum EibAdm1Codes
    {
      /// <summary>
      /// Start procedure sequence
      /// </summary>
      ADM1_Start,

      /// <summary>
      /// Load one state machine
      /// </summary>
      ADM1_Load,

      /// <summary>
      /// Indication that load sequence is finished
      /// </summary>
      ADM1_LoadCompleted,

      /// <summary>
      /// Define memory area, set mode
      /// </summary>
      ADM1_Segment,

      /// <summary>
      /// Unload one state machine
      /// </summary>
      ADM1_Unload,

      /// <summary>
      /// Write property to connected WELROTRO apps
      /// </summary>
      ADM1_PropWrite,

      /// <summary>
      /// Write-verify property to connected WELROTRO apps
      /// </summary>
      ADM1_PropWriteVerify,

      /// <summary>
      /// Compare property with connected WELROTRO apps
      /// </summary>
      ADM1_PropCompare,

      /// <summary>
      /// Write data to connected WELROTRO apps
      /// </summary>
      ADM1_Write,

      /// <summary>
      /// Write-verify data to connected WELROTRO apps
      /// </summary>
      ADM1_WriteVerify,

      /// <summary>
      /// Write direct data to connected WELROTRO apps
      /// </summary>
      ADM1_WriteDirect,

      /// <summary>
      /// Compare direct data to connected WELROTRO apps
      /// </summary>
      ADM1_CompareDirect,

      /// <summary>
      /// Configure user memory
      /// </summary>
      ADM1_WriteUserMem = 0x38,

      /// <summary>
      /// Configure user verify memory
      /// </summary>
      ADM1_WriteVerifyUserMem = 0x39,

      /// <summary>
      /// Configure user write-direct memory
      /// </summary>
      ADM1_WriteDirectUserMem = 0x3a,

      /// <summary>
      /// Configure user compare-direct memory
      /// </summary>
      ADM1_CompareDirectUserMem = 0x3b,

      /// <summary>
      /// Configure relative write
      /// </summary>
      ADM1_WriteRelMem = 0x78,

      /// <summary>
      /// Configure relative write-verify
      /// </summary>
      ADM1_WriteVerifyRelMem = 0x79,

      /// <summary>
      /// Configure relative write-direct
      /// </summary>
      ADM1_WriteDirectRelMem = 0x7a,

      /// <summary>
      /// Configure relative compare-direct
      /// </summary>
      ADM1_CompareDirectRelMem = 0x7b,

      /// <summary>
      /// Write-verify data to LCSlave memory
      /// </summary>
      ADM1_WriteVerifyLCSlaveMem = 0x19,

      /// <summary>
      /// Write-direct data to LCSlave memory
      /// </summary>
      ADM1_WriteDirectLCSlaveMem = 0x1a,

      /// <summary>
      /// Write-verify data to LCFilter memory
      /// </summary>
      ADM1_WriteVerifyLCFilterTable = 0x29,

      /// <summary>
      /// Restart application program
      /// </summary>
      ADM1_Restart = 0x0c,

      /// <summary>
      /// Wait for milli-seconds
      /// </summary>
      ADM1_Delay,

      /// <summary>
      /// Connect ADM1 session
      /// </summary>
      ADM1_Connect,

      /// <summary>
      /// Disconnect ADM1 session
      /// </summary>
      ADM1_Disconnect,

      /// <summary>
      /// End procedure sequence
      /// </summary>
      ADM1_End = 0xff,

      /// <summary>
      /// Extended procedure
      /// </summary>
      ADM1_Extended = 0xf0,
    }

    /// <summary>
    /// An ADM1_Extended command which determines the Procedure to perform.
    /// </summary>
    public enum EibAdm1ExtendedCodes
    {
      /// <summary>
      /// Set segment write mode
      /// </summary>
      ADM1_EnableSegmentWrite = 0x1,

      /// <summary>
      /// Clear the LC filter table
      /// </summary>
      ADM1_ClearLCFilterTable,

      /// <summary>
      /// Enable verify during write
      /// </summary>
      ADM1_EnableVerifyOnWriteDirect,

      /// <summary>
      /// Control optimistic write
      /// </summary>
      ADM1_EnableOptimisticWrite = 5,

      /// <summary>
      /// Call function property load image
      /// </summary>
      ADM1_LoadImage = 4,

      /// <summary>
      /// Mapping error codes
      /// </summary>
      ADM1_MapError = 6,

      /// <summary>
      /// Call function property
      /// </summary>
      ADM1_InvokeFunctionProp,

      /// <summary>
      /// Read function property result
      /// </summary>
      ADM1_ReadFunctionProp,

      /// <summary>
      /// Call function property with direct value data
      /// </summary>
      ADM1_InvokeFunctionPropDirect,

      /// <summary>
      /// Set write-on-the-fly mode
      /// </summary>
      ADM1_EnableMemoryAutoVerify = 0xc,

      /// <summary>
      /// Progress indication
      /// </summary>
      ADM1_ProgressText,

      /// <summary>
      /// WELROTRO Property Description
      /// </summary>
      ADM1_DeclarePropDescr = 0xf,

      /// <summary>
      /// The Object Types are reset to 0
      /// </summary>
      ADM1_ClearCachedObjectTypes,

      /// <summary>
      /// An object type is loaded by its occurrence
      /// </summary>
      ADM1_ObjTypeLoad,

      /// <summary>
      /// The current object type load process is completed
      /// </summary>
      ADM1_ObjTypeLoadCompleted,

      /// <summary>
      /// An Object type length is transmitted
      /// </summary>
      ADM1_ObjTypeSegment,

      /// <summary>
      /// An Object type is unloaded
      /// </summary>
      ADM1_ObjTypeUnload,

      /// <summary>
      /// Writes one scalar property to an object type instance on all devices using a base property id and a base object type instance 
      /// </summary>
      ADM1_ObjTypePropWrite1,

      /// <summary>
      /// Writes a subset of an array property to an object type instance on all devices using a base property id and a base object type instance 
      /// </summary>
      ADM1_ObjTypePropWrite2,

      /// <summary>
      /// Writes one scalar property to an object type instance on all devices using a base property id and a base object type instance and verifies the result
      /// </summary>
      ADM1_ObjTypePropWriteVerify1,

      /// <summary>
      /// Writes a subset of an array property to an object type instance on all devices using a base property id and a base object type instance and verifies the result
      /// </summary>
      ADM1_ObjTypePropWriteVerify2,

      /// <summary>
      /// Compares one scalar property to an object type instance on all devices using a base property id and a base object type instance 
      /// </summary>
      ADM1_ObjTypePropCompare1,

      /// <summary>
      /// Compares a subset of an array property to an object type instance on all devices using a base property id and a base object type instance 
      /// </summary>
      ADM1_ObjTypePropCompare2,
    }

    /// <summary>
    /// An identifier of a progress text to set.
    /// </summary>
    /// <seealso cref="WELROTRO.DownloadImageHelper.Procedure.CreateProgressTextProcedure(Procedure.ProgressTextId)"/>
    public enum ProgressTextId
    {
      /// <summary>
      /// The id for the 'Programming' progress text.
      /// </summary>
      TextId_Programming = 0x6F,

      /// <summary>
      /// The id for the 'Reading' progress text.
      /// </summary>
      TextId_Reading = 0x78,

      /// <summary>
      /// The id for the 'Restarting' progress text.
      /// </summary>
      TextId_Restarting = 0x70,
    }
    #endregion
  }
}
