// Host interop stand-in: the host engineering program's device model, with only the members
// that the plug-in and the standard image builder stand-in call.
namespace WELROTRO.Interop.EtecDOM
{
    public interface IDeviceData
    {
        /// <summary>The device's parameter memory, as loaded into its EEPROM from 0x4000.</summary>
        byte[] ParameterMemory { get; }
    }

    public interface IDeviceDescriptor
    {
    }

    public interface IDevice
    {
    }

    public enum DEVICE_ACCESS_TYPE
    {
    }
}
