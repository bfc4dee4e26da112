namespace WELROTRO.DownloadImageHelper
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Interop.EtecHawk;

	/// <summary>
	/// Holds a download image as segments and procedures. An image is attached from its native
	/// form (segments and a procedure stream: the interpreter's class id, then 16-byte records)
	/// and can be given back in that form.
	/// </summary>
	public class ImageHelper
	{
		public void Attach(IMAGE_SEGMENTS segments, IStream procedureStream)
		{
			_segments.Clear();
			foreach (IMAGE_SEGMENT segment in segments.segments)
			{
				RESOURCE_LOCATION native = segment.location;
				ResourceLocation location = new ResourceLocation(native.addrSpace, native.dwStartAddr, native.wObjectIdx, native.wPropertyId);
				_segments.Add(new ImageSegment(location, (byte[]) segment.data.Clone()));
			}

			_procedures.Clear();
			byte[] interpreter = ReadBlock(procedureStream, Procedure.SizeofInterpreterCLSID);
			if (interpreter == null || new Guid(interpreter) != Procedure.Adm1InterpreterClass)
				throw new NotSupportedException("The procedure stream is not for the ADM1 interpreter");
			byte[] record;
			while ((record = ReadBlock(procedureStream, Procedure.MaxProcedureLength)) != null)
				_procedures.Add(new Procedure(record));
		}

		/// <summary>
		/// The segment at the given location, or null when the image has none there.
		/// </summary>
		public ImageSegment FindImageSegment(ResourceLocation location)
		{
			RESOURCE_LOCATION wanted = location.AsNativeResourceLocation;
			return _segments.Find(segment => segment.Location.AsNativeResourceLocation.Equals(wanted));
		}

		public IMAGE_SEGMENTS CreateNativeSegments()
		{
			IMAGE_SEGMENT[] native = new IMAGE_SEGMENT[_segments.Count];
			for (int i = 0; i < native.Length; i++)
			{
				native[i].location = _segments[i].Location.AsNativeResourceLocation;
				native[i].data = (byte[]) _segments[i].Data.Clone();
			}
			return new IMAGE_SEGMENTS { segments = native };
		}

		public IStream CreateProcedureStream()
		{
			MemoryStream stream = new MemoryStream();
			stream.Write(Procedure.Adm1InterpreterClass.ToByteArray(), 0, (int) Procedure.SizeofInterpreterCLSID);
			foreach (Procedure procedure in _procedures)
				stream.Write(procedure.ProcedureData, 0, procedure.ProcedureData.Length);
			return new ProcedureStream(stream.ToArray());
		}

		/// <summary>
		/// Reads the next size bytes, or returns null at the end of the stream.
		/// </summary>
		static byte[] ReadBlock(IStream stream, uint size)
		{
			byte[] block = new byte[size];
			uint read;
			stream.Read(block, size, out read);
			return read == size ? block : null;
		}

		/// <summary>
		/// A procedure stream handed out by CreateProcedureStream.
		/// </summary>
		class ProcedureStream : IStream
		{
			public ProcedureStream(byte[] bytes)
			{
				_stream = new MemoryStream(bytes);
			}

			public void Read(byte[] pv, uint cb, out uint pcbRead)
			{
				pcbRead = (uint) _stream.Read(pv, 0, (int) cb);
			}

			private MemoryStream _stream;
		}

		private List<ImageSegment> _segments = new List<ImageSegment>();
		private List<Procedure> _procedures = new List<Procedure>();
	}
}
