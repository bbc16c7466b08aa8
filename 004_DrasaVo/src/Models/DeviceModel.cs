namespace DrasaVo.Models
{
    /// <summary>
    /// One connected device as the device list shows it. Index is its tile in Connected_Page.
    /// </summary>
    public class DeviceModel
    {
        public string DeviceName { get; set; }
        public string DevicePath { get; set; }
        public string Version { get; set; }
        public string UpdateVersion { get; set; }
        public string Vid { get; set; }
        public string Pid { get; set; }
        public bool Enable { get; set; } = true;
        public int Index { get; set; }
    }
}
