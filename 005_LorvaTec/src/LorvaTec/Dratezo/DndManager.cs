using System;
using DND_Lib;
using Newtonsoft.Json.Linq;

namespace LorvaTec.Dratezo
{
    /// <summary>
    /// Drives one DND device, a dongle or a disc: each command byte goes to it as an output report.
    /// </summary>
    public class DndManager : IDisposable
    {
        public delegate void WriteMsgLogEventHandler(object sender, string msg);
        public event WriteMsgLogEventHandler WriteMsgLog;

        /// <summary>"Dongle" or "Disc", as FormMain found it.</summary>
        public string dndType = "";

        private readonly HIDDevice.interfaceDetails details;
        private readonly HIDDevice device;
        private bool isCheckedDisplayLog;

        public DndManager(HIDDevice.interfaceDetails details)
        {
            this.details = details;
            device = new HIDDevice(details.devicePath, false);
        }

        public void SetIsCheckedDisplayLog(bool isChecked)
        {
            isCheckedDisplayLog = isChecked;
        }

        private void WriteLog(string log)
        {
            if (isCheckedDisplayLog)
            {
                WriteMsgLog?.Invoke(this, $"DND :: {log}");
            }
        }

        /// <summary>
        /// Report ID 0 followed by the command byte.
        /// </summary>
        public void SetDNDCmd(byte cmd)
        {
            bool sent = device.write(new byte[] { 0, cmd });
            WriteLog($"{dndType} command {cmd} {(sent ? "sent" : "NOT sent")}");
        }

        public JObject getDndInfo()
        {
            return new JObject
            {
                ["type"] = dndType,
                ["product"] = details.product,
                ["vid"] = details.VID.ToString("X4"),
                ["pid"] = details.PID.ToString("X4"),
                ["version"] = details.versionNumber.ToString("X4"),
                ["serial"] = details.serialNumber
            };
        }

        public void Dispose()
        {
            device.close();
        }
    }
}
