/*
 * A WPF user control for one device that shows its data text, a message overlay that hides itself
 * after three seconds, and a background colour on the device name chosen from a colour name.
 * ShowOverlayMessage shows the panel at once and leaves hiding to a delayed continuation, and
 * HideOverlayMessage can also be called directly to hide it early.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrasaVo
{
    /// <summary>
    /// UcDeviceItem.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UcDeviceItem : UserControl
    {
        public UcDeviceItem()
        {
            InitializeComponent();
        }

        public void SetDeviceData(string msg)
        {
            DeviceData.Text = msg;
        }

        private int overlayShown;

        public void ShowOverlayMessage(string message)
        {
            OverlayMessageText.Text = message;
            OverlayMessagePanel.Visibility = System.Windows.Visibility.Visible;
            // Each call starts its own three-second timer; only the latest call's timer hides
            // the panel, so a newer message stays its full three seconds.
            int shown = ++overlayShown;
            Task.Delay(3000).ContinueWith(_ =>
            {
                // The continuation runs off the UI thread, so the counter check and the hide are
                // both marshalled onto the dispatcher, where overlayShown is also incremented.
                Application.Current.Dispatcher.Invoke(() => { if (shown == overlayShown) HideOverlayMessage(); });
            });
        }

        public void HideOverlayMessage()
        {
            OverlayMessagePanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void setDeviceNameBgColor(string color)
        {
            // A null or empty name returns early and leaves the current background unchanged.
            if (String.IsNullOrEmpty(color))
                return;

            // Matching is exact and case-sensitive, so "red" or any unlisted name falls through to
            // this green default.
            System.Windows.Media.Color DeviceBgColor = Colors.Green;
            if (color.Equals("GREEN"))
                DeviceBgColor = Colors.Green;
            else if (color.Equals("RED"))
                DeviceBgColor = Colors.Red;
            else if (color.Equals("YELLOW"))
                DeviceBgColor = Colors.Yellow;
            else if (color.Equals("BLUE"))
                DeviceBgColor = Colors.Blue;
            else if (color.Equals("PURPLE"))
                DeviceBgColor = Colors.Purple;
            else if (color.Equals("ORANGE"))
                DeviceBgColor = Colors.Orange;
            else if(color.Equals("GRAY"))
                DeviceBgColor = Colors.Gray;

            SolidColorBrush colorBrush = new SolidColorBrush(DeviceBgColor);
            DeviceName.Background = colorBrush;
        }
    }
}
