/*
 * Shows up to six connected devices as item controls in two rows and turns clicks on them into
 * JSON navigation commands raised through sendCommand. Init_Display rebuilds the controls from a
 * dictionary of DeviceModel and writes each model's slot into its Index; UsbStatusUpdate later
 * finds the control through that Index, so a model must pass through Init_Display before it can be
 * refreshed. Disc items are disabled when a dongle is connected together with two or more discs.
 * The dongle's slot is remembered so that the three dongle-only display methods can reach its
 * control, and they do nothing when no dongle was found.
 */
using DrasaVo.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DrasaVo.View
{
    public partial class Connected_Page : Page
    {
        /// <summary>
        /// Sets the capacity of _ucDevices and matches the largest layout ArrangeDeviceItems
        /// handles.
        /// </summary>
        private const int MaxDeviceCount = 6;
        /// <summary>
        /// Compared with DeviceModel.DeviceName by exact, case-sensitive string equality.
        /// </summary>
        private const string DeviceNameDisc = "DND Disc";
        private const string DeviceNameDongle = "DND Dongle";

        /// <summary>
        /// Handlers receive a JObject whose "cmd" is "go_page" and whose "target" names the page to
        /// open.
        /// </summary>
        internal delegate void sendCommandDele(JObject json);
        internal event sendCommandDele sendCommand;

        internal static Connected_Page conpage;
        private readonly UcDeviceItem[] _ucDevices = new UcDeviceItem[MaxDeviceCount];
        /// <summary>
        /// Stays -1 when no dongle is present. If several dongles are listed, the last one in
        /// enumeration order wins.
        /// </summary>
        private int _dndDongleIndex = -1;

        public Connected_Page()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init_Display(Dictionary<string, DeviceModel> dic)
        {
            // A null dictionary leaves the previously shown controls in place.
            if (dic == null)
            {
                return;
            }

            bool isConnectDongle = false;
            int cntConnectDisc = 0;
            // Reset before the rows are cleared so that a rebuild without a dongle stops the
            // dongle-only methods from reaching a stale control.
            _dndDongleIndex = -1;
            row1.Children.Clear();
            row2.Children.Clear();

            // Create and register device item controls.
            int i = 0;
            foreach (KeyValuePair<string, DeviceModel> kvp in dic)
            {
                DeviceModel dm = kvp.Value;
                // A new control replaces any earlier one in slot i, so old event wiring is not
                // reused.
                _ucDevices[i] = CreateDeviceItem(dm);

                if (dm.DeviceName == DeviceNameDisc)
                {
                    cntConnectDisc++;
                }
                else if (dm.DeviceName == DeviceNameDongle)
                {
                    _dndDongleIndex = i;
                    isConnectDongle = true;
                }

                // Must be set before UsbStatusUpdate, which reads Index to pick the control.
                dm.Index = i;
                // Discs are drawn here with their incoming Enable value and redrawn once the final
                // counts are known.
                UsbStatusUpdate(dm);
                i++;
            }

            // Runs after the loop because it needs the full disc count and whether any dongle was
            // seen.
            UpdateDiscEnableState(dic, isConnectDongle, cntConnectDisc);
            ArrangeDeviceItems(dic.Count);
        }

        /// <summary>
        /// Stores the device path in both buttons' Tag; the click handlers read it back to build
        /// their commands.
        /// </summary>
        private UcDeviceItem CreateDeviceItem(DeviceModel deviceModel)
        {
            UcDeviceItem item = new UcDeviceItem
            {
                Conn_DeviceModel = { Tag = deviceModel.DevicePath }
            };
            item.Conn_DeviceModel.Click += Conn_DeviceModel_Click;
            item.Btn_Conn_update.Tag = deviceModel.DevicePath;
            item.Btn_Conn_update.Click += Btn_Conn_update_Click;
            return item;
        }

        private void UpdateDiscEnableState(Dictionary<string, DeviceModel> dic, bool isConnectDongle, int cntConnectDisc)
        {
            foreach (KeyValuePair<string, DeviceModel> kvp in dic)
            {
                DeviceModel dm = kvp.Value;
                if (dm.DeviceName == DeviceNameDisc)
                {
                    // False only when a dongle is present and there are two or more discs. For
                    // example, dongle plus two discs disables both, dongle plus one disc keeps it
                    // enabled, and three discs without a dongle stay enabled.
                    dm.Enable = cntConnectDisc == 1 || !isConnectDongle || cntConnectDisc <= 0;
                    UsbStatusUpdate(dm);
                }
            }
        }

        /// <summary>
        /// Puts the first three controls in row1 and the rest in row2. The first control in each
        /// row keeps its default margin. rectpadding is visible only for one to three items. A
        /// count of zero or above six adds nothing.
        /// </summary>
        private void ArrangeDeviceItems(int deviceCount)
        {
            Thickness narrowMargin = new Thickness(10, 0, 0, 0);
            Thickness wideMargin = new Thickness(100, 0, 0, 0);

            switch (deviceCount)
            {
                case 1:
                    rectpadding.Visibility = Visibility.Visible;
                    row1.Children.Add(_ucDevices[0]);
                    break;
                case 2:
                    rectpadding.Visibility = Visibility.Visible;
                    // With only two items they are spaced 100 units apart instead of 10.
                    _ucDevices[1].Margin = wideMargin;
                    row1.Children.Add(_ucDevices[0]);
                    row1.Children.Add(_ucDevices[1]);
                    break;
                case 3:
                    rectpadding.Visibility = Visibility.Visible;
                    _ucDevices[1].Margin = narrowMargin;
                    _ucDevices[2].Margin = narrowMargin;
                    row1.Children.Add(_ucDevices[0]);
                    row1.Children.Add(_ucDevices[1]);
                    row1.Children.Add(_ucDevices[2]);
                    break;
                case 4:
                    rectpadding.Visibility = Visibility.Hidden;
                    _ucDevices[1].Margin = narrowMargin;
                    _ucDevices[2].Margin = narrowMargin;
                    row1.Children.Add(_ucDevices[0]);
                    row1.Children.Add(_ucDevices[1]);
                    row1.Children.Add(_ucDevices[2]);
                    row2.Children.Add(_ucDevices[3]);
                    break;
                case 5:
                    rectpadding.Visibility = Visibility.Hidden;
                    _ucDevices[1].Margin = narrowMargin;
                    _ucDevices[2].Margin = narrowMargin;
                    _ucDevices[4].Margin = narrowMargin;
                    row1.Children.Add(_ucDevices[0]);
                    row1.Children.Add(_ucDevices[1]);
                    row1.Children.Add(_ucDevices[2]);
                    row2.Children.Add(_ucDevices[3]);
                    row2.Children.Add(_ucDevices[4]);
                    break;
                case 6:
                    rectpadding.Visibility = Visibility.Hidden;
                    _ucDevices[1].Margin = narrowMargin;
                    _ucDevices[2].Margin = narrowMargin;
                    _ucDevices[4].Margin = narrowMargin;
                    _ucDevices[5].Margin = narrowMargin;
                    row1.Children.Add(_ucDevices[0]);
                    row1.Children.Add(_ucDevices[1]);
                    row1.Children.Add(_ucDevices[2]);
                    row2.Children.Add(_ucDevices[3]);
                    row2.Children.Add(_ucDevices[4]);
                    row2.Children.Add(_ucDevices[5]);
                    break;
            }
        }

        private void Btn_Conn_update_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null || button.Tag == null)
            {
                return;
            }

            string devicePath = button.Tag.ToString();
            // Looks the path up in the main window's current device dictionary; if the device is
            // no longer listed, no command is sent.
            if (!MainWindow.mainwindow.dicConnectedDeivceModel.TryGetValue(devicePath, out var deviceModel))
            {
                return;
            }

            // The update page gets display data plus version, vid and pid so it can run without a
            // further lookup.
            VELTELORHeadsetDisplayItem displayItem = VELTELORUtil.getDisplayItems(deviceModel.DeviceName);
            JObject json = new JObject
            {
                ["cmd"] = "go_page",
                ["target"] = "selected_devcie_update",
                ["selected_device_path"] = devicePath,
                ["devicename"] = deviceModel.DeviceName,
                ["data"] = displayItem.Data,
                ["sku"] = displayItem.Sku,
                ["imagepath"] = displayItem.ImagePath,
                ["version"] = deviceModel.Version,
                ["vid"] = deviceModel.Vid,
                ["pid"] = deviceModel.Pid
            };

            sendCommand?.Invoke(json);
        }

        private void Conn_DeviceModel_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null || button.Tag == null)
            {
                return;
            }

            string devicePath = button.Tag.ToString();
            // The choice menu needs only the device path.
            JObject json = new JObject
            {
                ["cmd"] = "go_page",
                ["target"] = "selected_device_choice_menu",
                ["selected_device_path"] = devicePath
            };

            sendCommand?.Invoke(json);
        }

        public void UsbStatusUpdate(DeviceModel dm)
        {
            if (dm == null || dm.DeviceName == null)
            {
                return;
            }

            int index = dm.Index;
            // Skips models whose Index does not point into _ucDevices.
            if (index < 0 || index >= _ucDevices.Length)
            {
                return;
            }

            VELTELORHeadsetDisplayItem displayItem = VELTELORUtil.getDisplayItems(dm.DeviceName);
            UcDeviceItem uc = _ucDevices[index];

            // The mask is shown exactly when the device is disabled.
            uc.disablemask.Visibility = dm.Enable ? Visibility.Hidden : Visibility.Visible;
            uc.DeviceImage.Source = new BitmapImage(new Uri(displayItem.ImagePath, UriKind.Relative));
            uc.DeviceName.Text = dm.DeviceName;
            uc.DeviceData.Text = displayItem.Data;
            uc.SKU.Text = displayItem.Sku;

            // The second icon is chosen only when UpdateVersion is non-empty and differs from
            // Version. For example, "1.2" against "1.3" picks it, while an empty UpdateVersion or
            // equal versions keep the first icon.
            string updatePath = dm.Version == dm.UpdateVersion || string.IsNullOrEmpty(dm.UpdateVersion)
                ? "/Resources/Button_Icon/Updates_DB_Small.png"
                : "/Resources/Button_Icon/Updates_DB_Small_N.png";
            uc.Conn_update.Source = new BitmapImage(new Uri(updatePath, UriKind.Relative));
        }

        public void DisplaySetDeviceData(string message)
        {
            // Does nothing when Init_Display found no dongle.
            if (_dndDongleIndex < 0 || _dndDongleIndex >= _ucDevices.Length)
            {
                return;
            }

            _ucDevices[_dndDongleIndex].SetDeviceData(message);
        }

        public void DisplayOverlayMessage(string message)
        {
            // Same dongle guard as DisplaySetDeviceData; the overlay goes only to the dongle's
            // control.
            if (_dndDongleIndex < 0 || _dndDongleIndex >= _ucDevices.Length)
            {
                return;
            }

            _ucDevices[_dndDongleIndex].ShowOverlayMessage(message);
        }

        public void UpdateDndColor(string color)
        {
            // Same dongle guard; only the dongle's name background changes colour.
            if (_dndDongleIndex < 0 || _dndDongleIndex >= _ucDevices.Length)
            {
                return;
            }

            _ucDevices[_dndDongleIndex].setDeviceNameBgColor(color);
        }
    }
}
