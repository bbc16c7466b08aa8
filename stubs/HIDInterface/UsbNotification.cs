// Stand-in for Windows' device notifications: a window registered here gets WM_DEVICECHANGE with
// DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE on its UI thread when a device file of the
// HIDDevice stand-in's folder appears or goes. A Windows Forms window gets it through its WndProc;
// any other window, such as a WPF one, gets it posted to its handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace HIDInterface
{
    public class UsbNotification
    {
        private const int WM_DEVICECHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static readonly Dictionary<IntPtr, Control> windows = new Dictionary<IntPtr, Control>();
        private static FileSystemWatcher watcher;

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle, Guid interfaceClassGuid)
        {
            lock (windows)
            {
                windows[windowHandle] = Control.FromHandle(windowHandle);
                if ((watcher == null || watcher.Path != HIDDevice.DevicesFolder) && Directory.Exists(HIDDevice.DevicesFolder))
                {
                    watcher?.Dispose();
                    watcher = new FileSystemWatcher(HIDDevice.DevicesFolder, "*.hid");
                    watcher.Created += (s, e) => Post(DBT_DEVICEARRIVAL);
                    watcher.Renamed += (s, e) => Post(DBT_DEVICEARRIVAL);
                    watcher.Deleted += (s, e) => Post(DBT_DEVICEREMOVECOMPLETE);
                    watcher.EnableRaisingEvents = true;
                }
            }
        }

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle, string interfaceClassGuid)
        {
            // The interface class GUID is ignored: every *.hid file created, renamed or deleted
            // notifies all windows, whereas Windows sends these only for devices of that interface
            // class.
            RegisterUsbDeviceNotification(windowHandle, new Guid(interfaceClassGuid));
        }

        public static void UnregisterUsbDeviceNotification()
        {
            lock (windows)
            {
                windows.Clear();
                watcher?.Dispose();
                watcher = null;
            }
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private static void Post(int eventType)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            lock (windows)
            {
                foreach (KeyValuePair<IntPtr, Control> entry in windows)
                {
                    IntPtr handle = entry.Key;
                    Control window = entry.Value;
                    if (window == null)
                        PostMessage(handle, WM_DEVICECHANGE, (IntPtr)eventType, IntPtr.Zero);
                    if (window == null || window.IsDisposed)
                        continue;
                    window.BeginInvoke(new Action(() =>
                    {
                        Message m = Message.Create(handle, WM_DEVICECHANGE, (IntPtr)eventType, IntPtr.Zero);
                        wndProc.Invoke(window, new object[] { m });
                    }));
                }
            }
        }
    }
}
