// Stand-in for the headset DFU library: a session on a device of the HIDDevice stand-in, whose
// upgrade copies the image to <device file>.bin in steps and reports the real progress.
using System;
using System.IO;
using System.Threading;
using HIDInterface;

namespace HidDfuAPI
{
    public static class HidDfu
    {
        public const int ERROR_NO_DEVICE = 1, ERROR_NO_INTERFACE = 2, ERROR_NO_FILE = 3, ERROR_DEVICE_LOST = 4, ERROR_NO_SESSION = 5;
        private const int Steps = 10, StepDelayMs = 200;

        private static string sessionDevice;
        private static volatile uint progress;
        private static volatile int result;

        public static int hidDfuConnect(ushort VID, ushort PID, ushort interfaceNumberWanted, ushort usagePage, out ushort interfaceNumber)
        {
            HIDDevice.interfaceDetails[] devices = HIDDevice.getConnectedDevices(VID, PID, usagePage);
            interfaceNumber = devices.Length == 0 ? (ushort)0 : devices[0].DfuInterface;
            if (devices.Length == 0)
                return ERROR_NO_DEVICE;
            if (interfaceNumber != interfaceNumberWanted)
                return ERROR_NO_INTERFACE;
            sessionDevice = devices[0].devicePath;
            progress = 0;
            result = 0;
            HIDDevice.Record(sessionDevice, "dfu connect");
            return 0;
        }

        public static int hidDfuUpgradeBin(string binFilename)
        {
            string device = sessionDevice;
            if (device == null)
                return ERROR_NO_SESSION;
            if (!File.Exists(binFilename))
                return result = ERROR_NO_FILE;
            byte[] image = File.ReadAllBytes(binFilename);
            HIDDevice.Record(device, "dfu upgrade " + Path.GetFileName(binFilename));
            File.WriteAllBytes(device + ".bin", new byte[0]);
            if (image.Length == 0)
            {
                progress = 100;
                return 0;
            }
            new Thread(() =>
            {
                int step = (image.Length + Steps - 1) / Steps;
                for (int written = 0; written < image.Length; written += step)
                {
                    Thread.Sleep(StepDelayMs);
                    if (sessionDevice != device || !File.Exists(device))
                    {
                        result = ERROR_DEVICE_LOST;
                        return;
                    }
                    using (FileStream target = new FileStream(device + ".bin", FileMode.Append))
                        target.Write(image, written, Math.Min(step, image.Length - written));
                    progress = (uint)((long)Math.Min(written + step, image.Length) * 100 / image.Length);
                }
            }) { IsBackground = true }.Start();
            return 0;
        }

        public static uint hidDfuGetProgress()
        {
            return progress;
        }

        public static int hidDfuGetResult()
        {
            return result;
        }

        public static int hidDfuResetDevice()
        {
            if (sessionDevice == null)
                return ERROR_NO_SESSION;
            HIDDevice.Record(sessionDevice, "dfu reset");
            return 0;
        }

        public static int hidDfuDisconnect()
        {
            if (sessionDevice == null)
                return ERROR_NO_SESSION;
            HIDDevice.Record(sessionDevice, "dfu disconnect");
            sessionDevice = null;
            progress = 0;
            return 0;
        }
    }
}
