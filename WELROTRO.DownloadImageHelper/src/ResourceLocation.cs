/*
 * Holds where a resource sits: an address space plus either a base address or an object index and
 * property ID. It converts these into the native RESOURCE_LOCATION structure. Only derived classes
 * can change the values after construction, through the protected setters.
 */
namespace WELROTRO.DownloadImageHelper
{
	using Interop.EtecHawk;

	public class ResourceLocation
	{
		/// <summary>
		/// Address form: object index and property ID are set to zero.
		/// </summary>
		public ResourceLocation(ADDRESS_SPACE addressSpace, uint baseAddress)
		{
			_addressSpace = addressSpace;
			_baseAddress = baseAddress;
			_objectIndex = 0;
			_propertyID = 0;
		}

		/// <summary>
		/// Object form: base address is set to zero.
		/// </summary>
		public ResourceLocation(ADDRESS_SPACE addressSpace, ushort objectIndex, ushort propertyID)
		{
			_addressSpace = addressSpace;
			_baseAddress = 0;
			_objectIndex = objectIndex;
			_propertyID = propertyID;
		}

		internal ResourceLocation(ADDRESS_SPACE addressSpace, uint baseAddress, ushort objectIndex, ushort propertyID)
		{
			_addressSpace = addressSpace;
			_baseAddress = baseAddress;
			_objectIndex = objectIndex;
			_propertyID = propertyID;
		}

		protected void SetAddressSpace(ADDRESS_SPACE addressSpace)
		{
			_addressSpace = addressSpace;
		}

		protected void SetObjectIndex(ushort objectIndex)
		{
			_objectIndex = objectIndex;
		}

		protected void SetBaseAddress(uint baseAddress)
		{
			_baseAddress = baseAddress;
		}

		protected void SetPropertyID(ushort propertyID)
		{
			_propertyID = propertyID;
		}

		/// <summary>
		/// Builds a new struct from the current fields on each read, so setter calls made
		/// afterwards affect only structs read later.
		/// </summary>
		internal RESOURCE_LOCATION AsNativeResourceLocation
		{
			get
			{ 
				return new RESOURCE_LOCATION 
				{ 
					addrSpace = this.AddressSpace, 
					dwStartAddr = this.BaseAddress, 
					wObjectIdx = this.ObjectIndex, 
					wPropertyId = this.PropertyID 
				};
			}
		}
		
		public ADDRESS_SPACE AddressSpace
		{ 
			get { return _addressSpace; } 
		}

		public uint BaseAddress
		{ 
			get { return _baseAddress; } 
		}

		public ushort ObjectIndex
		{ 
			get { return _objectIndex; } 
		}

		public ushort PropertyID
		{ 
			get { return _propertyID; } 
		}

		private ADDRESS_SPACE _addressSpace;
		private uint _baseAddress;
		private ushort _objectIndex;
		private ushort _propertyID;
	}
}
