using System.Windows;
using System.Windows.Controls;

namespace DrasaVo.View.MsgBox
{
    /// <summary>
    /// Asks before logging out of Teams; shown in MainWindow.frame5 over the dimmed frame1.
    /// </summary>
    public partial class Logout_Confirm : Page
    {
        internal static Logout_Confirm logoutconfirm;

        public Logout_Confirm()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("logout_teams_account");
            // The name is cleared here without waiting for the DND app to answer the command.
            Dnd_settings_Page.dndsettingpage.setTeamsUserName("");
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Undoes the dimming and disabling that showing this box sets up.
        /// </summary>
        private void Close()
        {
            MainWindow.mainwindow.frame5.Visibility = Visibility.Hidden;
            MainWindow.mainwindow.frame5.IsEnabled = false;
            MainWindow.mainwindow.frame1.Opacity = 1.0;
            MainWindow.mainwindow.frame1.IsEnabled = true;
        }
    }
}
