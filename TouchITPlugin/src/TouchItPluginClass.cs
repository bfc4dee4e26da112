/*
 * Lets the standard image creator build the device image, then rebuilds its outputs through
 * ImageHelper. It also copies the segment found at EEPROM location 0x4000 into a zero-filled
 * buffer for Form1. The dialog's result decides the outcome: No returns normally, while Yes and
 * Cancel end the call with an exception.
 */
using System;
using System.Windows.Forms;
using WELROTRO.Interop.EtecDOM;
using WELROTRO.Interop.EtecHawk;
using WELROTRO.DownloadImageHelper;

namespace TouchITPlugin
{
    /// <summary>
    /// ClassInterfaceType.None and the fixed GUID expose the class to COM callers only through the
    /// interfaces it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(
        System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.Guid(
        "48618a42-9c23-44f3-9566-61db4c49db1e")]
    public class TouchItPluginClass : IDeviceCreateImage
  {
      public TouchItPluginClass()
      {
      }

      # region IDeviceCreateImage Members

      void IDeviceCreateImage.CreateImage(
       IDeviceData pDeviceData,
       IDeviceDescriptor pTarget,
       DEVICE_ACCESS_TYPE eDeviceAccess,
       HawkProgressGear gear,
       uint dwOptions,
       out IMAGE_SEGMENTS pImage,
       out IStream ppProcedureStream
   )
      {
            IDeviceCreateImage theStd = new StdDeviceCreateImageClass();
            theStd.CreateImage(
                pDeviceData,
                pTarget,
                eDeviceAccess,
                gear,
                dwOptions,
                out pImage,
                out ppProcedureStream
            );
                                 
            // kopie der Images
              ImageHelper imageHelper = new ImageHelper();
              imageHelper.Attach(pImage, ppProcedureStream);
              ResourceLocation location = new ResourceLocation(
                  ADDRESS_SPACE.ADDRESS_SPACE_EEPROM,
                  0x4000
              );
              
              ImageSegment segment = imageHelper.FindImageSegment(location);
              // The out values are replaced by the ones the helper builds from what was attached.
              pImage = imageHelper.CreateNativeSegments();
              ppProcedureStream = imageHelper.CreateProcedureStream();
              // 0x4000*4 is 65536 bytes. The segment fills from index 0x4000 onward, so it must be
              // at most 0xC000 bytes long.
              byte[] memory = new byte[0x4000*4];
              int cnt = 0;
              for (; cnt < (0x4000) ; cnt ++) // die ersten 0x4000 Bytes mit 0 initialisieren
              {
                memory[cnt] = 0;
              }
              // cnt is 0x4000 here, so the segment's first byte lands at index 0x4000, the same
              // number as the location searched for above.
              for (int j = 0; j < segment.DataSize; j++) // daten einkopieren
              {
                  memory[cnt++] = segment.Data[j];
              }
              Form1 f1 = new Form1(memory);
              DialogResult result = f1.ShowDialog();
              f1.Dispose();
              // Yes (a finished upload) and Cancel (a failed connection, stall or closed window)
              // both throw. Only No, from the button or the countdown, returns the standard image
              // to the caller.
              if (result == DialogResult.Yes)
              {
                  throw new System.InvalidOperationException("USB-Download done");
              }

              if (result == DialogResult.Cancel)
              {
                  throw new System.InvalidOperationException("No Connection");
              }   
        }

        # endregion

        private void ReadAndModifyDeviceExtData(
            IDevice theDevice,
            ImageSegment segment
        )
        {
        }

    }
}
