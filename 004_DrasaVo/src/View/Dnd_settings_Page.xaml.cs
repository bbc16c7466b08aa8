/*
 * Runs a WPF settings page for a device driven through string commands. The constructor restores
 * saved choices: call-control mode, LED colour and user info come from the registry, and
 * brightness, ringtone and buzzer come from app config. The selection handlers are detached while
 * these values are applied, so restoring a page does not resend commands or rewrite settings. Each
 * later user choice sends a command through MainWindow.mainwindow.DNDCommand and stores the chosen
 * index, which the next constructor reads back. Call-control mode 0 is the only mode that enables
 * the LED colour buttons. Hovering over ringtone or volume items sends preview commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using DrasaVo.Common;
using System.ComponentModel;

namespace DrasaVo.View
{
    /// <summary>
    /// Dnd_settings_Page.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Dnd_settings_Page : Page
    {
        /// <summary>
        /// backBtn_Click invokes this event directly, so a handler must be attached before Back is
        /// clicked.
        /// </summary>
        internal delegate void sendCommandDele(JObject json);
        internal event sendCommandDele sendCommand;
        
        internal static Dnd_settings_Page dndsettingpage;
        
        /// <summary>
        /// A new page instance always starts with this false, whatever state the device was left
        /// in.
        /// </summary>
        private bool isIncommingCall = false; // 전화 수신 상태를 추적하기 위한 변수

        /// <summary>
        /// Shared by the ringtone and volume Loaded handlers. Each Loaded call overwrites it with
        /// the same descriptor (IsMouseOver on ComboBoxItem), so either Unloaded handler can use
        /// it.
        /// </summary>
        private DependencyPropertyDescriptor dpd;


        public Dnd_settings_Page()
        {
            InitializeComponent();
            // 이전에 등록된 모든 핸들러 제거
            CmboxCallControls.SelectionChanged -= CmboxCallControls_SelectionChanged;
            CmboxBrightNess.SelectionChanged -= CmboxBrightNess_SelectionChanged;
            CmboxRingtone.SelectionChanged -= CmboxRingtone_SelectionChanged;
            CmboxVolume.SelectionChanged -= CmboxVolume_SelectionChanged;


            // A missing or empty DndMode is seeded with "0", so later reads of the key find a
            // value.
            if (string.IsNullOrEmpty(DndRegisterMgr.ReadRegistryKey("DndMode")))
            {
                DndRegisterMgr.CreateNModifyRegistryKey("DndMode", "0");
            }

            string settingMode = DndRegisterMgr.ReadRegistryKey("DndMode");
            string brightopt = AppConfiguration.GetAppConfig("Bright_OPT");
            string ringtoneopt = AppConfiguration.GetAppConfig("Ringtone_OPT");
            string buzzeropt = AppConfiguration.GetAppConfig("Buzzer_OPT");

            // DefaultColor is seeded with "GreenLedOn" because EnableButtons reads this key to
            // place the colour marker.
            if(string.IsNullOrEmpty(DndRegisterMgr.ReadRegistryKey("DefaultColor")))
            {
                DndRegisterMgr.CreateNModifyRegistryKey("DefaultColor", "GreenLedOn");
            }
            // Config values that are missing fall back to "0", which selects each combo box's
            // first item.
            if (string.IsNullOrEmpty(settingMode))
            {
                settingMode = "0";
            }
            if (string.IsNullOrEmpty(brightopt))
            {
                brightopt = "0";
            }
            if (string.IsNullOrEmpty(ringtoneopt))
            {
                ringtoneopt = "0";
            }
            if (string.IsNullOrEmpty(buzzeropt))
            {
                buzzeropt = "0";
            }

            // Stored strings become indexes directly. For example, a Bright_OPT of "2" selects the
            // third brightness item. A non-numeric stored value makes int.Parse throw.
            CmboxCallControls.SelectedIndex = int.Parse(settingMode);
            CmboxBrightNess.SelectedIndex = int.Parse(brightopt);
            CmboxRingtone.SelectedIndex = int.Parse(ringtoneopt);
            CmboxVolume.SelectedIndex = int.Parse(buzzeropt);
            // The same rule as CmboxCallControls_SelectionChanged applies: mode 0 enables the
            // colour buttons and any other mode disables them.
            if (CmboxCallControls.SelectedIndex == 0)
            {
                EnableButtons(true);   
            }
            else
            {
                EnableButtons(false);
            }
            // 핸들러 재등록
            CmboxCallControls.SelectionChanged += new SelectionChangedEventHandler(CmboxCallControls_SelectionChanged);
            CmboxBrightNess.SelectionChanged += new SelectionChangedEventHandler(CmboxBrightNess_SelectionChanged);
            CmboxRingtone.SelectionChanged += new SelectionChangedEventHandler(CmboxRingtone_SelectionChanged);
            CmboxVolume.SelectionChanged += new SelectionChangedEventHandler(CmboxVolume_SelectionChanged);



            // A null or empty UserInfoKey hides the label, and any other value is shown as text.
            string userInfoValue = DndRegisterMgr.ReadRegistryKey("UserInfoKey");
            if (userInfoValue != null)
            {
                if (userInfoValue.Length > 0)
                {
                    tbTeamsUserInfo.Text = userInfoValue;
                    tbTeamsUserInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    tbTeamsUserInfo.Text = "";
                    tbTeamsUserInfo.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                tbTeamsUserInfo.Text = "";
                tbTeamsUserInfo.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Navigation is left to the sendCommand subscriber. The JSON names the target page and
        /// passes an empty device path.
        /// </summary>
        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            JObject json = new JObject();
            json["cmd"] = "go_page";
            json["target"] = "selected_device_choice_menu";
            json["selected_device_path"] = "";
            sendCommand(json);
        }

        /// <summary>
        /// Replaces frame1's content with the static second settings page, so that instance must
        /// already exist.
        /// </summary>
        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.frame1.Content = Dnd_settings_Page02.dndsettingpage02;
        }

        

        private void btnCallReset_Click(object sender, RoutedEventArgs e)
        {
            
        }
        private void btnBatterLevel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("BatterLevel");
        }

        private void bntPairingStart_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("Pairing_Start");
        }

        private void bntPairingCancel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mainwindow.DNDCommand("Pairing_Cancel");
        }

        /// <summary>
        /// The stored Bright_OPT equals the selected index, so the constructor can restore it. An
        /// index outside 0 to 2, such as -1, sends nothing and stores nothing.
        /// </summary>
        private void CmboxBrightNess_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(CmboxBrightNess.SelectedIndex == 0)
            {
                MainWindow.mainwindow.DNDCommand("Bright_High");
                AppConfiguration.SetAppConfig("Bright_OPT", "0");
            }
            else if(CmboxBrightNess.SelectedIndex == 1)
            {
                MainWindow.mainwindow.DNDCommand("Bright_Middle");
                AppConfiguration.SetAppConfig("Bright_OPT", "1");
            }
            else if(CmboxBrightNess.SelectedIndex == 2)
            {
                MainWindow.mainwindow.DNDCommand("Bright_Low");
                AppConfiguration.SetAppConfig("Bright_OPT", "2");
            }
        }

        /// <summary>
        /// Index n sends Ringtone_{n+1} and stores n. For example, index 3 sends "Ringtone_4" and
        /// stores "3". Indexes outside 0 to 5 are ignored.
        /// </summary>
        private void CmboxRingtone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmboxRingtone.SelectedIndex == 0)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_1");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "0");
            }
            else if(CmboxRingtone.SelectedIndex == 1)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_2");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "1");
            }
            else if (CmboxRingtone.SelectedIndex == 2)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_3");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "2");
            }
            else if (CmboxRingtone.SelectedIndex == 3)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_4");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "3");
            }
            else if (CmboxRingtone.SelectedIndex == 4)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_5");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "4");
            }
            else if (CmboxRingtone.SelectedIndex == 5)
            {
                MainWindow.mainwindow.DNDCommand("Ringtone_6");
                AppConfiguration.SetAppConfig("Ringtone_OPT", "5");
            }
        }

        /// <summary>
        /// Index 0 is High, 1 is Middle and 2 is Low. The index is stored as Buzzer_OPT for the
        /// constructor to restore.
        /// </summary>
        private void CmboxVolume_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmboxVolume.SelectedIndex == 0)
            {
                MainWindow.mainwindow.DNDCommand("Buzzer_Volume_High");
                AppConfiguration.SetAppConfig("Buzzer_OPT", "0");
            }
            else if (CmboxVolume.SelectedIndex == 1)
            {
                MainWindow.mainwindow.DNDCommand("Buzzer_Volume_Middle");
                AppConfiguration.SetAppConfig("Buzzer_OPT", "1");
            }
            else if (CmboxVolume.SelectedIndex == 2)
            {
                MainWindow.mainwindow.DNDCommand("Buzzer_Volume_Low");
                AppConfiguration.SetAppConfig("Buzzer_OPT", "2");
            }
        }   

        /// <summary>
        /// The handlers are attached at this point, so each SelectedIndex change below fires its
        /// handler, which sends the matching command and writes the same config value again. A
        /// combo box already at index 0 raises no SelectionChanged, so its command is not resent.
        /// Call-control mode and LED colour are not reset here.
        /// </summary>
        private void btnResetSettings_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("btnResetSettings_Click");
            MainWindow.mainwindow.DNDCommand("Default_Setting");
            
            CmboxBrightNess.SelectedIndex = 0;
            AppConfiguration.SetAppConfig("Bright_OPT", "0");
            CmboxRingtone.SelectedIndex = 0;
            AppConfiguration.SetAppConfig("Ringtone_OPT", "0");
            CmboxVolume.SelectedIndex = 0;
            AppConfiguration.SetAppConfig("Buzzer_OPT", "0");
        }
        
        /// <summary>
        /// Uses the same visibility rule as the constructor: an empty or null name hides the label.
        /// </summary>
        public void setTeamsUserName(string userName)
        {
            bool isValid = !string.IsNullOrEmpty(userName);
            tbTeamsUserInfo.Text = isValid ? userName : "";
            tbTeamsUserInfo.Visibility = isValid ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// The level values 0, 1 and 2 map to Low, Medium and High. Any other value leaves the
        /// button text unchanged.
        /// </summary>
        public void setBatterLevel(int level)
        {
            if(level == 0)
            {
                btnBatterLevel.Content = "Low";
            }
            else if(level == 1)
            {
                btnBatterLevel.Content = "Medium";
            }
            else if(level == 2)
            {
                btnBatterLevel.Content = "High";
            }
        }
        /// <summary>
        /// Each colour button's Tag holds the LED state string. That string is saved as
        /// DefaultColor and also sent as the command. The marker image is moved to the grid row of
        /// that colour, from 0 for LedOff to 7 for PinkLedOn. An unrecognised Tag is still saved
        /// and sent, but the marker stays where it was.
        /// </summary>
        private void btnSelectColor_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                string ledState = button.Tag as string;
                DndRegisterMgr.CreateNModifyRegistryKey("DefaultColor", ledState);
                MainWindow.mainwindow.DNDCommand(ledState);
                if(ledState == "LedOff")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 0);
                } 
                else if (ledState == "GreenLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 1);
                }
                else if (ledState == "RedLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 2);
                }
                else if (ledState == "BlueLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 3);
                }
                else if (ledState == "PurpleLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 4);
                }
                else if (ledState == "OrangeLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 5);
                }
                else if (ledState == "YellowLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 6);
                }
                else if (ledState == "PinkLedOn")
                {
                    imgSelectedColor.SetValue(Grid.RowProperty, 7);
                }
            }
        }

        /// <summary>
        /// The first click sends IncommingCallOn and the next sends CANCELCALL, alternating from
        /// then on. The label changes on btnBlueLedOnOff.
        /// </summary>
        private void btnIncommingCall_Click(object sender, RoutedEventArgs e)
        {
            if (!isIncommingCall)  // 전화 건 상태가 아니라면
            {
                MainWindow.mainwindow.DNDCommand("IncommingCallOn");
                isIncommingCall = true;  // 전화 상태로 변경
                btnBlueLedOnOff.Content = "Cancel Call";  // 버튼 텍스트 변경
            }
            else                 // 전화 건 상태라면
            {
                MainWindow.mainwindow.DNDCommand("CANCELCALL");
                isIncommingCall = false;  // 전화 상태 해제
                btnBlueLedOnOff.Content = "Incomming Call - Blue LED On";  // 버튼 텍스트 원래대로 변경
            }
        }

        private void btnManualOff_Click(object sender, RoutedEventArgs e)
        {
           
            MainWindow.mainwindow.DNDCommand("ManualOff");
        }

        /// <summary>
        /// Modes 0 to 4 each send Setting_OPT_n, and only mode 0 enables the colour buttons.
        /// DndMode is written after the branches for any index, including ones that send no
        /// command.
        /// </summary>
        private void CmboxCallControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmboxCallControls.SelectedIndex == 0)
            {
                MainWindow.mainwindow.DNDCommand("Setting_OPT_0");
                EnableButtons(true);
            }
            else if (CmboxCallControls.SelectedIndex == 1)
            {
                MainWindow.mainwindow.DNDCommand("Setting_OPT_1");
                EnableButtons(false);
            }
            else if (CmboxCallControls.SelectedIndex == 2)
            {
                MainWindow.mainwindow.DNDCommand("Setting_OPT_2");
                EnableButtons(false);
            }
            else if (CmboxCallControls.SelectedIndex == 3)
            {
                MainWindow.mainwindow.DNDCommand("Setting_OPT_3");
                EnableButtons(false);
            }
            else if (CmboxCallControls.SelectedIndex == 4)
            {
                MainWindow.mainwindow.DNDCommand("Setting_OPT_4");
                EnableButtons(false);
            }

            DndRegisterMgr.CreateNModifyRegistryKey("DndMode", CmboxCallControls.SelectedIndex.ToString());
        }

        /// <summary>
        /// Each call also moves the marker to the row of the saved DefaultColor, using the same
        /// mapping as btnSelectColor_Click. That row is kept even when the marker is hidden, so
        /// re-enabling shows the saved colour.
        /// </summary>
        private void EnableButtons(bool isEnable)
        {
            string ledstate = DndRegisterMgr.ReadRegistryKey("DefaultColor");
            if(ledstate == "LedOff")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 0);
            }
            else if (ledstate == "GreenLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 1);
            }
            else if (ledstate == "RedLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 2);
            }
            else if (ledstate == "BlueLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 3);
            }
            else if (ledstate == "PurpleLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 4);
            }
            else if (ledstate == "OrangeLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 5);
            }
            else if (ledstate == "YellowLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 6);
            }
            else if (ledstate == "PinkLedOn")
            {
                imgSelectedColor.SetValue(Grid.RowProperty, 7);
            }
            // The colour buttons and the marker are shown or enabled together. The colour buttons
            // cannot be used unless call-control mode is 0.
            imgSelectedColor.Visibility = isEnable ? Visibility.Visible : Visibility.Hidden;
            btnLedOnOff.IsEnabled = isEnable;
            btnGreenLedOnOff.IsEnabled = isEnable;
            btnRedLedOnOff.IsEnabled = isEnable;
            btnBlueLedOnOff.IsEnabled = isEnable;
            btnPurpleLedOnOff.IsEnabled = isEnable;
            btnOrangeLedOnOff.IsEnabled = isEnable;
            btnYellowLedOnOff.IsEnabled = isEnable;
            btnPinkLedOnOff.IsEnabled = isEnable;
        }

        /// <summary>
        /// The handler receives each ComboBoxItem as sender, so every ringtone item subscribes to
        /// its own IsMouseOver changes.
        /// </summary>
        private void CmboxRingtone_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;

            dpd = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(ComboBoxItem));

            if(dpd != null)
            {
                dpd.AddValueChanged(cboxItem, OnIsMouseOver);
            }
        }
        /// <summary>
        /// Detaches the same handler from the unloading item, so no hover callbacks are left on
        /// items that have been removed.
        /// </summary>
        private void CmboxRingtone_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;

            if (dpd != null)
            {
                dpd.RemoveValueChanged(cboxItem, OnIsMouseOver);
            }
        }

        /// <summary>
        /// Fires when the pointer enters and when it leaves an item, but only entry sends a
        /// command. The item's Tag forms the command: a Tag of "3" sends "Pre_Ringtone_3". An item
        /// without a Tag throws on ToString.
        /// </summary>
        private void OnIsMouseOver(object sender, EventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;
            if(cboxItem.IsMouseOver)
            {
                string ltag = string.Format("Pre_Ringtone_{0}", cboxItem.Tag.ToString());
                MainWindow.mainwindow.DNDCommand(ltag);
            }
        }

        /// <summary>
        /// Works the same way as the ringtone hook, but attaches CmboxVolumeOnIsMouseOver to each
        /// volume item.
        /// </summary>
        private void CmboxVolume_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;

            dpd = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(ComboBoxItem));

            if (dpd != null)
            {
                dpd.AddValueChanged(cboxItem, CmboxVolumeOnIsMouseOver);
            }
        }
        private void CmboxVolume_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;

            if (dpd != null)
            {
                dpd.RemoveValueChanged(cboxItem, CmboxVolumeOnIsMouseOver);
            }
        }

        /// <summary>
        /// Sends Pre_Buzzer_Volume_ followed by the hovered item's Tag, and only on pointer entry.
        /// </summary>
        private void CmboxVolumeOnIsMouseOver(object sender, EventArgs e)
        {
            ComboBoxItem cboxItem = sender as ComboBoxItem;
            if (cboxItem.IsMouseOver)
            {
                string ltag = string.Format("Pre_Buzzer_Volume_{0}", cboxItem.Tag.ToString());
                MainWindow.mainwindow.DNDCommand(ltag);
            }
        }

        /// <summary>
        /// Shows the logout confirmation in frame5, then dims and disables frame1. frame1 stays
        /// disabled until other code enables it again.
        /// </summary>
        private void tbTeamsUserInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.mainwindow.frame1.Opacity = 0.6;
            MainWindow.mainwindow.frame5.IsEnabled = true;
            MainWindow.mainwindow.frame5.Visibility = Visibility.Visible;
            MainWindow.mainwindow.frame5.Content = View.MsgBox.Logout_Confirm.logoutconfirm;
            MainWindow.mainwindow.frame1.IsEnabled = false;
        }
    }
}
