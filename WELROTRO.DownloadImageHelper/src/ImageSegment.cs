namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// One segment of a download image: the bytes that go to one resource location.
	/// </summary>
	public class ImageSegment
	{
		internal ImageSegment(ResourceLocation location, byte[] data)
		{
			_location = location;
			_data = data;
		}

		internal ResourceLocation Location
		{
			get { return _location; }
		}

		public byte[] Data
		{
			get { return _data; }
		}

		public uint DataSize
		{
			get { return (uint) _data.Length; }
		}

		private ResourceLocation _location;
		private byte[] _data;
	}
}
