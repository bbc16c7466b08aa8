// The DND app's name for the same HID stand-in (see HIDDevice.cs): one layer, two namespaces.
namespace DND_Lib
{
    public class HIDDevice : HIDInterface.HIDDevice
    {
        public HIDDevice(string devicePath, bool useAsyncReads) : base(devicePath, useAsyncReads) { }
    }

    public class UsbNotification : HIDInterface.UsbNotification { }
}
