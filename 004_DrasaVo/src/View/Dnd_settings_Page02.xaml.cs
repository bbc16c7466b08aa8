/*
 * A settings page whose buttons send fixed text commands through MainWindow.mainwindow.DNDCommand.
 * The constructor restores each toggle button's checked state from app configuration. Each toggle
 * handler sends a command named after its key with an On or Off suffix, then writes the new
 * checked state back under that same key, so a later page instance starts from it. The LED color
 * buttons only send commands and store nothing. The back button puts the page held in
 * Dnd_settings_Page.dndsettingpage back into the main window's frame.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrasaVo.View
{
    /// <summary>
    /// Dnd_settings_Page02.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Dnd_settings_Page02 : Page
    {
        internal static Dnd_settings_Page02 dndsettingpage02;

        public Dnd_settings_Page02()
        {
            // Must run before any toggle button is touched, because the buttons are created from
            // the XAML here.
            InitializeComponent();

            // An empty stored value leaves the button at its XAML default. Any other value must
            // parse with bool.Parse, or the constructor throws FormatException. bool.Parse accepts
            // "True" or "False" in any letter case, which is the form the click handlers write.
            // Each of the following keys follows the same pattern.
            if (AppConfiguration.GetAppConfig("Free").Length > 0)
            {
                tbtnNormalFree.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("Free"));
            }
            if (AppConfiguration.GetAppConfig("IncommingCall").Length > 0)
            {
                tbtnIncommingCall.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("IncommingCall"));
            }
            if (AppConfiguration.GetAppConfig("OffHook").Length > 0)
            {
                tbtnOffHook.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("OffHook"));
            }
            if (AppConfiguration.GetAppConfig("OnHook").Length > 0)
            {
                tbtnOnHook.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("OnHook"));
            }
            if (AppConfiguration.GetAppConfig("CancelCall").Length > 0)
            {
                tbtnCancelCall.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("CancelCall"));
            }
            if (AppConfiguration.GetAppConfig("Busy").Length > 0)
            {
                tbtnBusy.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("Busy"));
            }
            if (AppConfiguration.GetAppConfig("TeamsOn").Length > 0)
            {
                tbtnTeamsOn.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("TeamsOn"));
            }
            if (AppConfiguration.GetAppConfig("MissedCall").Length > 0)
            {
                tbtnMissedCall.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("MissedCall"));
            }
            if (AppConfiguration.GetAppConfig("MissedEmail").Length > 0)
            {
                tbtnMissedEmail.IsChecked = bool.Parse(AppConfiguration.GetAppConfig("MissedEmail"));
            }
        }

        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the existing settings page instance instead of creating a new one, so that
            // page is shown again as it was left.
            MainWindow.mainwindow.frame1.Content = Dnd_settings_Page.dndsettingpage;
        }

        private void btnLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            // Every click sends the same LedOff command; nothing on this page is read or changed.
            MainWindow.mainwindow.DNDCommand("LedOff");
        }

        private void btnRedLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            // Each color button sends one fixed "<Color>LedOn" command and, unlike the toggle
            // handlers below, saves nothing to configuration.
            MainWindow.mainwindow.DNDCommand("RedLedOn");
        }

        private void btnOrangeLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("OrangeLedOn");
        }

        private void btnYellowLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("YellowLedOn");
        }

        private void btnGreenLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("GreenLedOn");
        }

        private void btnBlueLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("BlueLedOn");
        }

        private void btnPinkLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("PinkLedOn");
        }

        private void btnPurpleLedOnOff_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("PurpleLedOn");
        }





        private void tbtnNormalFree_Click(object sender, RoutedEventArgs e)
        {
            // The "!= false" test treats both true and null as on. A null state therefore sends
            // FreeOn.
            if (tbtnNormalFree.IsChecked != false)
            {
                MainWindow.mainwindow.DNDCommand("FreeOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("FreeOff");
            }
            // Saved after the command is sent. For a null state, ToString() on the nullable bool
            // yields an empty string. The constructor skips an empty value, so on the next load
            // the button falls back to its XAML default. For example, true saves "True", which
            // later parses back to checked.
            AppConfiguration.SetAppConfig("Free", tbtnNormalFree.IsChecked.ToString());
        }

        private void tbtnIncommingCall_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as tbtnNormalFree_Click: the checked or null state sends the On
            // command, false sends the Off command.
            if (tbtnIncommingCall.IsChecked != false)
            {
                MainWindow.mainwindow.DNDCommand("IncommingCallOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("IncommingCallOff");
            }
            // The key matches the one read in the constructor; the two must stay identical for the
            // state to be restored.
            AppConfiguration.SetAppConfig("IncommingCall", tbtnIncommingCall.IsChecked.ToString());
        }

        private void tbtnOffHook_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnOffHook.IsChecked != false)
            {
                // The command name is the configuration key plus an On or Off suffix.
                MainWindow.mainwindow.DNDCommand("OffHookOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("OffHookOff");
            }
            AppConfiguration.SetAppConfig("OffHook", tbtnOffHook.IsChecked.ToString());

        }

        private void tbtnOnHook_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnOnHook.IsChecked != false)
            {
                // Same pattern: the On command for checked or null, the Off command for unchecked.
                MainWindow.mainwindow.DNDCommand("OnHookOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("OnHookOff");
            }
            AppConfiguration.SetAppConfig("OnHook", tbtnOnHook.IsChecked.ToString());

        }

        private void tbtnCancelCall_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnCancelCall.IsChecked != false)
            {
                // The command is sent first; the checked state is only saved afterward.
                MainWindow.mainwindow.DNDCommand("CancelCallOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("CancelCallOff");
            }
            AppConfiguration.SetAppConfig("CancelCall", tbtnCancelCall.IsChecked.ToString());
        }

        private void tbtnBusy_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnBusy.IsChecked != false)
            {
                // Same on/off choice as the other toggles, for the Busy key.
                MainWindow.mainwindow.DNDCommand("BusyOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("BusyOff");
            }
            AppConfiguration.SetAppConfig("Busy", tbtnBusy.IsChecked.ToString());
        }

        private void tbtnTeamsOn_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnTeamsOn.IsChecked != false)
            {
                // The key already ends in "On", so the suffix rule gives "TeamsOnOn" and
                // "TeamsOnOff".
                MainWindow.mainwindow.DNDCommand("TeamsOnOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("TeamsOnOff");
            }
            AppConfiguration.SetAppConfig("TeamsOn", tbtnTeamsOn.IsChecked.ToString());
        }

        private void tbtnMissedCall_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnMissedCall.IsChecked != false)
            {
                // Same pattern, for the MissedCall key.
                MainWindow.mainwindow.DNDCommand("MissedCallOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("MissedCallOff");
            }
            AppConfiguration.SetAppConfig("MissedCall", tbtnMissedCall.IsChecked.ToString());
        }

        private void tbtnMissedEmail_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnMissedEmail.IsChecked != false)
            {
                // Last toggle. It follows the same command-then-save order under the MissedEmail
                // key.
                MainWindow.mainwindow.DNDCommand("MissedEmailOn");
            }
            else
            {
                MainWindow.mainwindow.DNDCommand("MissedEmailOff");
            }
            // Saves "True" or "False", or an empty string for null, which the constructor then
            // skips on reload.
            AppConfiguration.SetAppConfig("MissedEmail", tbtnMissedEmail.IsChecked.ToString());
        }


    }
}
