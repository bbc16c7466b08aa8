// Stand-in for the USB HID device layer (HIDInterface), a device that cannot be had here.
// Devices are files named *.hid in the folder that the environment variable VELTELOR_HID_DEVICES
// names; each file is one connected device, one "Key=Value" a line: VID, PID, UsagePage and
// Version in hex, Serial, Product and, for the headset DFU, DfuInterface. What is written to a
// device is recorded beside it in <file>.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HIDInterface
{
    public class HIDDevice
    {
        public const string DevicesVariable = "VELTELOR_HID_DEVICES";

        public struct interfaceDetails
        {
            public string devicePath;
            public string product;
            public string serialNumber;
            public ushort VID;
            public ushort PID;
            public ushort versionNumber;
            public ushort UsagePage;
            public ushort DfuInterface;
            public Guid InterfaceClassGuid;
        }

        /// <summary>The HID interface class, as Windows reports it for every HID device.</summary>
        public static readonly Guid HidClassGuid = new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");

        private readonly string devicePath;
        private bool isOpen;

        public HIDDevice(string devicePath, bool useAsyncReads)
        {
            if (!File.Exists(devicePath))
                throw new IOException("No such HID device: " + devicePath);
            this.devicePath = devicePath;
            isOpen = true;
        }

        public static string DevicesFolder
        {
            get { return Environment.GetEnvironmentVariable(DevicesVariable) ?? ""; }
        }

        public static interfaceDetails[] getConnectedDevices()
        {
            if (DevicesFolder.Length == 0 || !Directory.Exists(DevicesFolder))
                return new interfaceDetails[0];
            List<interfaceDetails> found = new List<interfaceDetails>();
            foreach (string path in Directory.GetFiles(DevicesFolder, "*.hid").OrderBy(p => p, StringComparer.Ordinal))
            {
                interfaceDetails? details = Read(path);
                if (details.HasValue)
                    found.Add(details.Value);
            }
            return found.ToArray();
        }

        public static interfaceDetails[] getConnectedDevices(ushort VID, ushort PID, ushort usagePage)
        {
            return getConnectedDevices().Where(d => d.VID == VID && d.PID == PID && d.UsagePage == usagePage).ToArray();
        }

        private static interfaceDetails? Read(string path)
        {
            Dictionary<string, string> values;
            try
            {
                values = File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            }
            catch (IOException)
            {
                return null;
            }
            Func<string, ushort, ushort> hex = (key, fallback) => values.ContainsKey(key) ? Convert.ToUInt16(values[key], 16) : fallback;
            if (!values.ContainsKey("VID") || !values.ContainsKey("PID"))
                return null;
            return new interfaceDetails
            {
                devicePath = path,
                product = values.ContainsKey("Product") ? values["Product"] : "",
                serialNumber = values.ContainsKey("Serial") ? values["Serial"] : "",
                VID = hex("VID", 0),
                PID = hex("PID", 0),
                versionNumber = hex("Version", 0),
                UsagePage = hex("UsagePage", 0),
                DfuInterface = hex("DfuInterface", 1),
                InterfaceClassGuid = HidClassGuid
            };
        }

        /// <summary>Records what the device receives; a closed or unplugged device takes nothing.</summary>
        public bool write(byte[] data)
        {
            if (!isOpen || !File.Exists(devicePath))
                return false;
            Record(devicePath, "write " + string.Join(" ", data));
            return true;
        }

        public void close()
        {
            isOpen = false;
        }

        internal static void Record(string devicePath, string line)
        {
            File.AppendAllText(devicePath + ".log", line + Environment.NewLine);
        }
    }
}
