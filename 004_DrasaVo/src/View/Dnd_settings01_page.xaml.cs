/*
 * A WPF page of device settings buttons. Each handler either forwards one fixed command string to
 * MainWindow.mainwindow.DNDCommand or swaps the main window's frame content. The page keeps no
 * state of its own, so every action goes through the shared main window instance.
 */
using System.Runtime;
using System.Windows;
using System.Windows.Controls;

namespace DrasaVo.View
{
    /// <summary>
    /// Dnd_settings_Page01.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Dnd_settings_Page01 : Page
    {
        internal static Dnd_settings_Page01 dndsettingpage01;

        public Dnd_settings_Page01()
        {
            // Builds the controls from the XAML and attaches the Click handlers below, so nothing
            // may touch named controls before this call.
            InitializeComponent();
        }

        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sets the frame content to the shared Connected_Page.conpage instance directly, so
            // returning reuses that existing page object.
            MainWindow.mainwindow.frame1.Content = Connected_Page.conpage;
        }

        private void btnNornalFree_Click(object sender, RoutedEventArgs e)
        {
            // Each handler differs only by its string literal, which is passed to DNDCommand
            // unchanged, so editing a literal's spelling changes what is sent.
            MainWindow.mainwindow.DNDCommand("FreeOn");
        }

        private void btnIncommingCall_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("IncommingCallOn");
        }

        private void btnOffHook_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("OffHookOn");
        }

        private void btnOnHook_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("OnHookOn");
        }

        private void btnCancelCall_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("CancelCallOn");
        }

        private void btnBusy_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("BusyOn");
        }

        private void btnTeamsOn_Click(object sender, RoutedEventArgs e)
        {
            // The literal here is "TeamsOnOn", the button's name plus the "On" suffix that the
            // other mode buttons also use.
            MainWindow.mainwindow.DNDCommand("TeamsOnOn");
        }

        private void btnMissedCall_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("MissedCallOn");
        }

        private void btnMissedEmail_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("MissedEmailOn");
        }

        private void btnCallReset_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnGreenLedOn_Click(object sender, RoutedEventArgs e)
        {
            // The LED colour buttons send GreenLedOn, RedLedOn and PurpleLedOn as separate
            // commands, and btnLedOff sends LedOff.
            MainWindow.mainwindow.DNDCommand("GreenLedOn");
        }

        private void btnRedLedOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("RedLedOn");
        }

        private void btnPurpleLedOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("PurpleLedOn");
        }

        private void btnSingleModeCancel_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnLedOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("LedOff");
        }

        private void btnBuzzerVolume2_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void btnBuzzerVolume1_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnBuzzerVolumeOff_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnBuzzerSoundChoice_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnStartPairing_Click(object sender, RoutedEventArgs e)
        {
            // Pairing uses an underscore-separated naming pattern: Pairing_Start here and
            // Pairing_Cancel in the next handler.
            MainWindow.mainwindow.DNDCommand("Pairing_Start");
        }

        private void btnCancelPairing_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("Pairing_Cancel");
        }

        private void btnLedBrightnessLow_Click(object sender, RoutedEventArgs e)
        {
            // The brightness buttons map to three commands, Bright_Low, Bright_Middle and
            // Bright_High, with the middle one spelled out in full.
            MainWindow.mainwindow.DNDCommand("Bright_Low");
        }

        private void btnLedBrightnessMid_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("Bright_Middle");
        }

        private void btnLedBrightnessHigh_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("Bright_High");
        }
    }
}
