using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using CYRITO;
using DrasaVo.Common;
using DrasaVo.Models;
using DrasaVo.View;
using DrasaVo.View.MsgBox;
using HIDInterface;
using Newtonsoft.Json.Linq;

namespace DrasaVo
{
    /// <summary>
    /// The gateway: hosts the IPC server that the DND app reads, lists the connected devices and
    /// moves frame1 between the pages.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_DEVICECHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int MaxDeviceCount = 6;

        internal static MainWindow mainwindow;

        private RemoteObject VELTELOR_DND_RObject;
        private HIDDevice.interfaceDetails[] devices;
        private Dictionary<string, HIDDevice.interfaceDetails> dicConnectedDevice = new Dictionary<string, HIDDevice.interfaceDetails>();
        internal Dictionary<string, DeviceModel> dicConnectedDeivceModel = new Dictionary<string, DeviceModel>();
        private string selected_device_path = "";
        private bool isRemoved;
        private readonly DispatcherTimer strTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public MainWindow(string[] arguments)
        {
            InitializeComponent();
            // Pages reach this window through this static field.
            mainwindow = this;

            RemoteObject.CreateServer();
            VELTELOR_DND_RObject = new RemoteObject();

            Connected_Page.conpage = new Connected_Page();
            Dnd_settings_Page.dndsettingpage = new Dnd_settings_Page();
            Dnd_settings_Page01.dndsettingpage01 = new Dnd_settings_Page01();
            Dnd_settings_Page02.dndsettingpage02 = new Dnd_settings_Page02();
            Logout_Confirm.logoutconfirm = new Logout_Confirm();
            // Only these two pages raise commands to this window.
            Connected_Page.conpage.sendCommand += Page_sendCommand;
            Dnd_settings_Page.dndsettingpage.sendCommand += Page_sendCommand;
            frame1.Content = Connected_Page.conpage;

            strTimer.Tick += StrTimer_Tick;
            strTimer.Start();

            if (arguments.Contains("debug"))
                new DebugWindow(this).Show();
        }

        /// <summary>
        /// The window handle exists only from here on. The hook and the USB notification need it,
        /// so the first scan runs here as well.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
            UsbNotification.RegisterUsbDeviceNotification(handle, HIDDevice.HidClassGuid);
            ScanDevices();
        }

        /// <summary>
        /// Puts the command where the DND app polls for it.
        /// </summary>
        public void DNDCommand(string cmd)
        {
            VELTELOR_DND_RObject.MsgFromGateway = cmd;
        }

        private void ScanDevices()
        {
            // Devices past the sixth are dropped.
            devices = HIDDevice.getConnectedDevices().Take(MaxDeviceCount).ToArray();
            // ToDictionary throws ArgumentException if two devices report the same path.
            dicConnectedDevice = devices.ToDictionary(d => d.devicePath);
            // The models are rebuilt on every scan and the page gets the new dictionary.
            dicConnectedDeivceModel = devices.ToDictionary(d => d.devicePath, d => new DeviceModel
            {
                DeviceName = d.product,
                DevicePath = d.devicePath,
                Version = d.versionNumber.ToString("X4"),
                Vid = d.VID.ToString("X4"),
                Pid = d.PID.ToString("X4")
            });
            Connected_Page.conpage.Init_Display(dicConnectedDeivceModel);
            // A device page whose device went away goes back to the list.
            if (isRemoved && selected_device_path.Length > 0 && !dicConnectedDeivceModel.ContainsKey(selected_device_path))
                ShowPage("");
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE && ((int)wParam == DBT_DEVICEARRIVAL || (int)wParam == DBT_DEVICEREMOVECOMPLETE))
            {
                // isRemoved keeps the last event's kind, so ScanDevices leaves the page only after
                // a removal.
                isRemoved = (int)wParam == DBT_DEVICEREMOVECOMPLETE;
                ScanDevices();
            }
            else if (msg == WindowMethods.WM_SHOWME)
            {
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
                // Setting Topmost and clearing it again brings the window to the front without
                // keeping it on top.
                Topmost = true;
                Topmost = false;
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void Page_sendCommand(JObject json)
        {
            if ((string)json["cmd"] != "go_page")
                return;
            string target = (string)json["target"];
            if (target == "selected_device_choice_menu")
                ShowPage((string)json["selected_device_path"] ?? "");
            else if (target == "selected_devcie_update")
                Process.Start(AppConfiguration.GetAppConfig("BTUpdaterPath"));
        }

        /// <summary>
        /// Shows the page of the device at path; an empty or unknown path shows the device list.
        /// </summary>
        private void ShowPage(string path)
        {
            selected_device_path = path;
            DeviceModel device;
            // A known device of any other name leaves frame1 as it is, though selected_device_path
            // has changed.
            if (!dicConnectedDeivceModel.TryGetValue(path, out device))
                frame1.Content = Connected_Page.conpage;
            else if (device.DeviceName == "DND Dongle")
                frame1.Content = Dnd_settings_Page.dndsettingpage;
            else if (device.DeviceName == "DND Disc")
                frame1.Content = Dnd_settings_Page01.dndsettingpage01;
        }

        /// <summary>
        /// The DND app sets Str to "userinfo_changed" after storing the Teams user in UserInfoKey.
        /// </summary>
        private void StrTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread once a second. Clearing Str afterwards means each change is
            // applied once.
            if (VELTELOR_DND_RObject.Str == "userinfo_changed")
            {
                Dnd_settings_Page.dndsettingpage.setTeamsUserName(DndRegisterMgr.ReadRegistryKey(DndRegisterMgr.UserInfoKey));
                VELTELOR_DND_RObject.Str = "";
            }
        }
    }
}
