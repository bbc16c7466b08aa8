/*
 * Runs a mostly hidden Windows Forms window that drives a USB do-not-disturb device: it finds the
 * device by HID product ID, keeps one DndManager for it and sends it one-byte commands. At load it
 * sets up the device, the gateway IPC, registry settings and the UI in that order, and closes the
 * application when the device or gateway is missing. A one-second IPC timer tracks whether the
 * ms-teams process runs, passes that state to the window, local-client and Graph services, and
 * executes text commands the gateway leaves in the shared remote object. Presence and call-state
 * events from those services set the LED, with msTeamsService.gCallState deciding whether presence
 * may change it. In manual mode the registry's default colour is sent instead, and device arrival
 * or removal rescans the HID list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MsGraphApiTest;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorvaTec.Dratezo;
using System.Threading.Tasks;
using System.Drawing;
using Microsoft.Win32;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Security;

using DND_Lib;
using CYRITO;
using DrasaVo.Common;
using LorvaTec.Common;
using System.Net.NetworkInformation;

namespace LorvaTec
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// States of a Teams call; handlers compare them with msTeamsService.gCallState after
        /// casting to int, so the numeric values are what that field holds.
        /// </summary>
        public enum CallState
        {
            Idle = 0,
            Incoming = 1,
            Outgoing = 2,
            Active = 3,
            Ended = 4,
        }

        // The MS Teams process, as the IPC timer sees it
        public enum MsTeamsState
        {
            NotRunning = 0,
            /// <summary>
            /// Starting lasts until MSTEAMS_STARTING_COUNT_THRESHOLD further timer ticks have seen
            /// the process.
            /// </summary>
            Starting = 1,
            Running = 2,
            Stopping = 3
        }

        #region Constants

        // USB
        private const ushort USB_VID_DRATEZO = 0x33CB;
        /// <summary>
        /// Product IDs that FindDndDevice compares against; when both kinds are attached the dongle
        /// wins.
        /// </summary>
        private const ushort USB_PID_DND_DISC = 0xB01;
        private const ushort USB_PID_DND_DONGLE = 0xB02;
        /// <summary>
        /// Window in which repeated arrival or removal messages are ignored; WndProc clears its
        /// flag from a thread-pool continuation after this many milliseconds.
        /// </summary>
        private const int USB_DEBOUNCE_DELAY_MS = 500;

        // Windows device change notification
        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Standard wParam codes of WM_DEVICECHANGE; only these two lead to a rescan, other
        /// device-change messages are ignored.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        // MS Teams start detection
        private const int MSTEAMS_STARTING_COUNT_THRESHOLD = 3;
        /// <summary>
        /// Delay before the three services start. The threshold above is counted in IPC ticks, so
        /// with the timer's 1000 ms interval Running is reached on the fourth tick that sees the
        /// process.
        /// </summary>
        private const int MSTEAMS_INITIALIZATION_DELAY_MS = 5000;

        // IPC
        private const int IPC_POLLING_INTERVAL_SECONDS = 10;

        /// <summary>
        /// Log box limits in characters: once the text passes 10000, writeLog keeps only its last
        /// 5000. IPC_POLLING_INTERVAL_SECONDS above is likewise a tick count, ten ticks of the
        /// one-second timer.
        /// </summary>
        private const int LOG_BUFFER_MAX_LENGTH = 10000;
        private const int LOG_BUFFER_TRIM_LENGTH = 5000;

        /// <summary>
        /// Size the form takes when ShowFormBriefly or DNDModeChanged shows it; SetFormPosition
        /// places a box of this size in the screen corner.
        /// </summary>
        private const int FORM_WIDTH = 150;
        private const int FORM_HEIGHT = 150;
        /// <summary>
        /// Release builds hide the form by opacity 0 together with minimising it; debug builds show
        /// it fully opaque.
        /// </summary>
        private const double FORM_OPACITY_VISIBLE = 0.9;
        private const double FORM_OPACITY_HIDDEN = 0.0;
        private const double FORM_OPACITY_DEBUG = 1.0;

        /// <summary>
        /// Values of the DndMode registry key; code only tests for MODE_MSTEAMS, so any other
        /// stored number behaves as manual mode.
        /// </summary>
        private const int MODE_MANUAL = 0;
        private const int MODE_MSTEAMS = 1;

        #endregion

        #region Member Variables

        /// <summary>
        /// Written by the IPC timer, by the delayed service start and by mode changes; presence
        /// handlers ignore events while it is NotRunning, while Starting already counts as running
        /// for them.
        /// </summary>
        private MsTeamsState msTeamsState = MsTeamsState.NotRunning;
        /// <summary>
        /// Ticks spent in Starting; reset to zero only when it reaches the threshold.
        /// </summary>
        private int StartingCount = 0;
        private int StoppingCount = 0;
        /// <summary>
        /// Created in InitializeIPC; SetFormPosition and DisplayDebugInfo use it, so they can only
        /// run after that step.
        /// </summary>
        private DisplayHelper displayHelper;
        /// <summary>
        /// Object shared with the gateway: the timer reads and clears MsgFromGateway on it, and
        /// user-info changes write Str. Null until InitializeIPC succeeds and again after
        /// FormClosing.
        /// </summary>
        private RemoteObject VELTELOR_DND_RObject = null;
        private MsTeamsService msTeamsService;
        /// <summary>
        /// One debounce flag per direction, so an arrival and a removal within 500 ms of each other
        /// are both handled.
        /// </summary>
        private bool isUsbConnected = false;
        private bool isUsbDisconnected = false;
        /// <summary>
        /// Result of the last HID scan; FindDndDevice indexes into it and InitializeDevice checks
        /// it for emptiness.
        /// </summary>
        private HIDDevice.interfaceDetails[] mDevices;
        /// <summary>
        /// The single device manager in use, replaced or set to null on each rescan after the old
        /// one is disposed. Its dndType is "Dongle" or "Disc".
        /// </summary>
        private DndManager mCurrentDnd;
        /// <summary>
        /// Local presence client; set to null when it hands presence over to Graph, after which
        /// handlers log that it is null and setCurrentAvailabilityByLocalDll reads Graph instead.
        /// </summary>
        private OfficeIMClient officeIMClient;
        private MsGraphApiTest.MsGraphAPI msGraphAPI;
        /// <summary>
        /// Set from the DndMode registry key at load and again when a Setting_OPT_ gateway command
        /// reports a different value.
        /// </summary>
        private int mCurrentMode;
        /// <summary>
        /// Passed to the constructor; it gates logging, the exit button, how the form is shown and
        /// the debug text.
        /// </summary>
        private bool isDebug = false;
        /// <summary>
        /// Set by the stop-log check box; writeLog drops messages while it is true.
        /// </summary>
        private bool isDisplayLogStop = false;
        private int msgDisplayCount = 0;
        private bool isMsgDisplay = false;
        /// <summary>
        /// Counts IPC ticks toward the next UpdatePeriodicStatus block.
        /// </summary>
        private int tenSecondCount = 0;
        /// <summary>
        /// Set when the IPC block throws; the next tick sees it and closes the application instead
        /// of doing its usual work.
        /// </summary>
        private bool isNeedToRestart = false;
        /// <summary>
        /// Maps gateway command names and default-colour names to the byte SetDNDCmd sends. Several
        /// names share a byte, for example RedLedOn and AvailavilityBusy are both 35, and a name
        /// not listed fails the lookup and is ignored or logged by the caller.
        /// </summary>
        private readonly Dictionary<string, byte> _ipcCommandMap = new Dictionary<string, byte>
            {
                { "BatterLevel", 144 },
                { "Bright_High", 88 },
                { "Bright_Middle", 89 },
                { "Bright_Low", 87 },
                { "Buzzer_Volume_High", 53 },
                { "Buzzer_Volume_Middle", 52 },
                { "Buzzer_Volume_Low", 54 },
                { "Pre_Buzzer_Volume_High", 49 },
                { "Pre_Buzzer_Volume_Middle", 48 },
                { "Pre_Buzzer_Volume_Low", 50 },
                { "Pre_Ringtone_1", 132 },
                { "Pre_Ringtone_2", 133 },
                { "Pre_Ringtone_3", 134 },
                { "Pre_Ringtone_4", 135 },
                { "Pre_Ringtone_5", 136 },
                { "Pre_Ringtone_6", 137 },
                { "Ringtone_1", 138 },
                { "Ringtone_2", 139 },
                { "Ringtone_3", 140 },
                { "Ringtone_4", 141 },
                { "Ringtone_5", 142 },
                { "Ringtone_6", 143 },
                { "LedOff", 37 },
                { "RedLedOn", 35 },
                { "OrangeLedOn", 39 },
                { "YellowLedOn", 41 },
                { "GreenLedOn", 34 },
                { "BlueLedOn", 42 },
                { "PinkLedOn", 40 },
                { "PurpleLedOn", 36 },
                { "AvailavilityFree", 34 },
                { "AvailavilityBusy", 35 },
                { "AvailavilityDoNotDsitribute", 36 },
                { "AvailavilityBeRightBack", 41 },
                { "AvailavilityAway", 41 },
                { "AvailavilityOff", 37 },
                { "IncommingCallOn", 18 },
                { "OffHookOn", 19 },
                { "OnHookOn", 20 },
                { "CancelCallOn", 21 },
                { "ManualOn", 37 },
                { "ManualOff", 38 },
                { "Pairing_Start", 64 },
                { "Pairing_Cancel", 65 },
                { "Default_Setting", 131 }
            };
        /// <summary>
        /// Key into the command map, read from the DefaultColor registry value; GreenLedOn whenever
        /// it is empty.
        /// </summary>
        private string defaultColor = "";
        private string userinfo = "";

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent leaves Opacity at 0, so the form starts invisible. Reading
        /// this.Handle creates the window handle, which the USB registration needs so WndProc
        /// receives device-change messages. The two static system events hold the form until
        /// FormClosing removes the handlers.
        /// </summary>
        public FormMain(bool debug)
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            this.isDebug = debug;
            UsbNotification.RegisterUsbDeviceNotification(this.Handle, "4d1e55b2-f16f-11cf-88cb-001111000030");
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

        }

        #endregion

        #region USB Device Management

        /// <summary>
        /// The base handler runs first so normal message processing is unchanged; afterwards only
        /// WM_DEVICECHANGE arrivals and completed removals are acted on.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_DEVICECHANGE)
            {
                switch ((int)m.WParam)
                {
                    case DBT_DEVICEARRIVAL:
                        if (!isUsbConnected)
                        {
                            Usb_DeviceAdded();
                            isUsbConnected = true;
                            // The flag stays set for about 500 ms, so a burst of arrival messages
                            // from one plug-in causes a single rescan; the reset runs on a
                            // thread-pool thread.
                            Task.Delay(USB_DEBOUNCE_DELAY_MS).ContinueWith(t => isUsbConnected = false);
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        if (!isUsbDisconnected)
                        {
                            // Removal is debounced the same way, independently of arrival.
                            Usb_DeviceRemoved();
                            isUsbDisconnected = true;
                            Task.Delay(USB_DEBOUNCE_DELAY_MS).ContinueWith(t => isUsbDisconnected = false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// While the current manager was built from a dongle, a newly added device cannot replace
        /// it, so no scan is made.
        /// </summary>
        private void Usb_DeviceAdded()
        {
            // A dongle is preferred, so keep the current one
            if (IsDongleAlreadyConnected())
            {
                return;
            }
            DndInit(false);
        }

        private void Usb_DeviceRemoved()
        {
            // Removal rescans without the dongle check: if the dongle went away but a disc
            // remains, the disc becomes current, and with no DND device left the manager becomes
            // null.
            DndInit(true);
        }

        /// <summary>
        /// Find the connected DND device and create its manager
        /// </summary>
        private void DndInit(bool isRemove)
        {
            // Starting the disappear timer means that about 5 seconds after any scan the form is
            // hidden again and, in manual mode, the default colour is sent to whatever device is
            // then current.
            timerDisappearForm.Start();
            if (isDebug)
            {
                this.Opacity = FORM_OPACITY_DEBUG;
                this.WindowState = FormWindowState.Normal;
            }

            // Each scan replaces mDevices with the full list of connected HID devices.
            mDevices = HIDDevice.getConnectedDevices();
            writeLog("Connected HID Devices: " + (mDevices?.Length ?? 0).ToString());

            // With no HID devices at all the old manager is disposed and cleared, so later
            // handlers see null and send nothing.
            if (mDevices == null || mDevices.Length == 0)
            {
                mCurrentDnd?.Dispose();
                mCurrentDnd = null;
                writeLog("No HID Device Found.");
                return;
            }

            var found = FindDndDevice();
            // The old manager is disposed before the new one is built, even when the same device
            // is found again, so every successful scan yields a fresh manager.
            mCurrentDnd?.Dispose();

            if (found.index == -1)
            {
                mCurrentDnd = null;
                writeLog("No DND Device Found.");
                return;
            }

            mCurrentDnd = new DndManager(mDevices[found.index]);
            // The new manager takes the current state of the device-log box, and its log lines go
            // through writeLog.
            mCurrentDnd.SetIsCheckedDisplayLog(ckbDratezo.Checked);
            mCurrentDnd.WriteMsgLog += MsTeamsService_WriteMsgLog;
            // IsDongleAlreadyConnected compares this string literally.
            mCurrentDnd.dndType = found.isDongle ? "Dongle" : "Disc";
            writeLog("DND Device Initialized: " + mCurrentDnd.dndType);
        }

        /// <summary>
        /// True only when a manager exists and was built from a dongle.
        /// </summary>
        private bool IsDongleAlreadyConnected()
        {
            return mCurrentDnd != null && mCurrentDnd.dndType.Equals("Dongle");
        }

        /// <summary>
        /// Returns the index of the DND device, preferring a dongle over a disc
        /// </summary>
        private (int index, bool isDongle) FindDndDevice()
        {
            // One pass over the list: a dongle match stops the loop at once, while each disc match
            // overwrites the index, so the last disc is kept. For PIDs {0xB01, 0x1234, 0xB01} the
            // result is (2, false); for {0xB01, 0xB02, 0xB01} it is (1, true). Only the PID is
            // compared.
            int index = -1;
            bool isDongle = false;

            for (int i = 0; i < mDevices.Length; i++)
            {
                if (mDevices[i].PID == USB_PID_DND_DONGLE)
                {
                    index = i;
                    isDongle = true;
                    break;
                }
                if (mDevices[i].PID == USB_PID_DND_DISC)
                {
                    index = i;
                    isDongle = false;
                }
            }

            return (index, isDongle);
        }

        public void writeLog(string str)
        {
            // Only debug builds log, and only while stop-log is unchecked; release builds drop
            // every message here.
            if (!isDebug || isDisplayLogStop)
            {
                return;
            }

            // Any exception from Invoke or the text box, such as when the form's handle no longer
            // exists during shutdown, is swallowed so logging never stops the caller.
            try
            {
                // Invoke runs the append on the UI thread and blocks until it finishes, so timer
                // continuations and service threads can call this method.
                this.Invoke(new Action(() =>
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + str;
                    richTextBox1.Text += str + "\n";
                    richTextBox1.SelectionStart = richTextBox1.Text.Length;
                    richTextBox1.ScrollToCaret();

                    // Example: an append brings the text to 10040 characters, over 10000, so
                    // Substring(5040) keeps the last 5000; the cut can fall in the middle of a
                    // line.
                    if (richTextBox1.Text.Length > LOG_BUFFER_MAX_LENGTH)
                    {
                        richTextBox1.Text = richTextBox1.Text.Substring(richTextBox1.Text.Length - LOG_BUFFER_TRIM_LENGTH);
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Any change of display settings ends the application through CloseApplication; the form
        /// is not repositioned here.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            writeLog("Display settings changed. Recalculating form position and size.");
            CloseApplication();
        }
        /// <summary>
        /// Network changes are only logged; they do not affect the services or the device.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                writeLog("Network connected.");
            }
            else
            {
                writeLog("Network disconnected.");
            }
        }

        /// <summary>
        /// Each setup step that fails has already called CloseApplication, and Load stops there.
        /// The order matters: InitializeIPC creates displayHelper, which InitializeUI needs through
        /// SetFormPosition, and LoadSettings sets mCurrentMode and defaultColor before InitializeUI
        /// and the service start read them.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            //Initialize device and check HID devices
            if (!InitializeDevice())
            {
                return;
            }

            //Initialize IPC and DrasaVo connection
            if (!InitializeIPC())
            {
                return;
            }

            //Load and apply settings
            LoadSettings();

            //Initialize UI
            InitializeUI();

            //Initialize MS Teams services and apply settings
            InitializeMsTeamsServicesAndMode();


        }

        /// <summary>
        /// Initialize device and check HID devices
        /// </summary>
        /// <returns>true if successful</returns>
        private bool InitializeDevice()
        {
            //USB
            DndInit(false);

            // DndInit has already logged the empty scan; here the application closes without
            // another message.
            if (mDevices == null || mDevices.Length == 0)
            {
                CloseApplication();
                return false;
            }

            // HID devices exist, but none has a DND product ID.
            if (mCurrentDnd == null)
            {
                writeLog("No DND Device Found. Exiting application...");
                CloseApplication();
                return false;
            }

            // Resets the picture to the bundled image; screen captures from the window service
            // replace it later.
            pictureBox1.Image = Properties.Resources.DNDDISK04;

            return true;
        }

        /// <summary>
        /// Initialize IPC and DrasaVo connection
        /// </summary>
        /// <returns>true if successful</returns>
        private bool InitializeIPC()
        {
            // displayHelper is created before the gateway check, so it exists even when the IPC
            // setup fails.
            displayHelper = new DisplayHelper();
            //DrasaVo gateway
            if (!RemoteObject.CreateClient())
            {
                // Without a gateway client the application closes and Load stops before settings,
                // UI and services.
                writeLog("VELTELOR Gateway NOT Running");
                CloseApplication();
                return false;

            }
            else
            {
                try
                {
                    // Once the remote object exists the one-second IPC timer starts; its ticks are
                    // handled on the UI thread, so the first one runs only after Load has finished
                    // the remaining steps.
                    VELTELOR_DND_RObject = new RemoteObject();
                    timerIPC.Start();
                    writeLog("IPC Channel Creation Success & Check Value By Polling");
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception while creating the remote object or starting the timer also
                    // closes the application.
                    writeLog("IPC Channel Creation Fail");
                    CloseApplication();
                    return false;
                }
            }
        }

        /// <summary>
        /// Load and apply settings
        /// </summary>
        private void LoadSettings()
        {
            // Load mode settings
            string readvalue = DndRegisterMgr.ReadRegistryKey("DndMode");
            // A stored value is parsed as an int; a non-numeric string makes int.Parse throw here,
            // inside Load.
            if (readvalue != null)
            {
                this.mCurrentMode = int.Parse(readvalue);
            }
            else
            {
                // On first run manual mode is assumed and stored as "0", so later reads, including
                // DNDModeChanged, find a value.
                this.mCurrentMode = MODE_MANUAL;
                DndRegisterMgr.AddRegistryKey("DndMode", "0");
            }

            // Load default color settings
            defaultColor = DndRegisterMgr.ReadRegistryKey("DefaultColor");
            // A missing or empty colour falls back to GreenLedOn and is written back to the
            // registry.
            if (string.IsNullOrEmpty(defaultColor))
            {
                defaultColor = "GreenLedOn";
                DndRegisterMgr.AddRegistryKey("DefaultColor", defaultColor);
            }
        }

        /// <summary>
        /// Initialize UI
        /// </summary>
        private void InitializeUI()
        {
            // Hide exit button only in release mode (keep visible in debug)
            btnExit.Visible = isDebug;

            // In release the form starts hidden only when Teams mode is stored and DndNeedSetCheck
            // is "1"; otherwise it appears for about 5 seconds in the screen corner. A missing key
            // counts as "0".
            if (!isDebug)
            {
                string needSetCheck = DndRegisterMgr.ReadRegistryKey("DndNeedSetCheck");
                if (string.IsNullOrEmpty(needSetCheck))
                {
                    needSetCheck = "0";
                }

                if (mCurrentMode == MODE_MSTEAMS && needSetCheck.Equals("1"))
                {
                    this.Opacity = FORM_OPACITY_HIDDEN;
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    ShowFormBriefly();
                }
            }

            // DisplayDebugInfo runs before the services are created, so in Teams mode the version
            // line is empty at load: msTeamsService is still null and the ?. call yields null.
            if (isDebug)
            {
                DisplayDebugInfo();
            }

        }

        /// <summary>
        /// Show the form for a moment before it disappears
        /// </summary>
        private void ShowFormBriefly()
        {
            // Size is set before SetFormPosition because the position is computed from this.Width
            // and this.Height.
            this.Width = FORM_WIDTH;
            this.Height = FORM_HEIGHT;
            this.Opacity = FORM_OPACITY_VISIBLE;
            this.WindowState = FormWindowState.Normal;
            // The disappear timer fires once after 5000 ms and hides the form again.
            timerDisappearForm.Start();
            this.SetFormPosition();
        }


        /// <summary>
        /// Display debug information
        /// </summary>
        private void DisplayDebugInfo()
        {
            // The version string comes from the executing assembly's metadata.
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string type = mCurrentDnd?.dndType ?? "";

            // Only Teams mode adds the primary screen resolution, formatted as width x height such
            // as 1920x1080, and the Teams version.
            if (mCurrentMode == MODE_MSTEAMS)
            {
                string primary = displayHelper.GetMainScreenResolution().Item1.ToString() + "x" + displayHelper.GetMainScreenResolution().Item2.ToString();
                string msTeamsVersion = msTeamsService?.GetMsTeamsVersion();
                textBox1.Text = $"VELTELOR Dongle v{version}\r\n" +
                               $"Current Mode: {mCurrentMode}\r\n" +
                               $"Current DND Type: {type}\r\n" +
                               $"Main Screen Resolution: {primary}\r\n" +
                               $"MS Teams Version: {msTeamsVersion}";
            }
            else
            {
                textBox1.Text = $"VELTELOR Dongle v{version}\r\n" +
                               $"Current Mode: {mCurrentMode}\r\n" +
                               $"Current DND Type: {type}\r\n";
            }
        }

        /// <summary>
        /// Initialize MS Teams services and apply mode settings
        /// </summary>
        private void InitializeMsTeamsServicesAndMode()
        {
            // The three services are created in every mode; only the state passed to them differs.
            writeLog("Init VELTELOR MS Teams Functions");
            InitializeMsTeamsServices();
            // Manual mode: the default colour goes to the device
            if (mCurrentMode != MODE_MSTEAMS)
            {
                // In manual mode the default colour is sent right away instead of waiting for
                // presence events.
                if (string.IsNullOrEmpty(defaultColor)) { defaultColor = "GreenLedOn"; }
                setDefaultColor(defaultColor);
            }
        }

        /// <summary>
        /// Both timers stop first so no tick runs during shutdown. Invoke runs Close on the UI
        /// thread, which raises FormClosing and its cleanup; when already on that thread Invoke
        /// runs the delegate directly. Application.Exit then ends the message loop.
        /// </summary>
        private void CloseApplication()
        {
            timerIPC?.Stop();
            timerDisappearForm?.Stop();


            this.Invoke(new Action(() =>
            {
                this.Close();
            }));
            Application.Exit();
        }

        /// <summary>
        /// Places the form against the bottom-right corner of the primary screen, then moves it
        /// away from the taskbar edge by the taskbar's thickness, taken as bounds minus working
        /// area. Example: a 1920x1080 screen, a 150x150 form and a 40-pixel bottom taskbar give
        /// (1770, 890).
        /// </summary>
        private void SetFormPosition()
        {
            Tuple<int, int> primaryResolution = displayHelper.GetMainScreenResolution();
            DisplayHelper.TaskBarLocation taskBarPosition = displayHelper.GetTaskBarLocation();


            // A factor of 1 keeps the form's own size.
            int percent = 1;
            int width = this.Width * percent;
            int height = this.Height * percent;

            int defaultX = primaryResolution.Item1 - width;
            int defaultY = primaryResolution.Item2 - height;

            switch (taskBarPosition)
            {
                // TOP and BOTTOM both subtract the height difference from Y; LEFT and RIGHT both
                // subtract the width difference from X. Any other location value keeps the plain
                // corner.
                case DisplayHelper.TaskBarLocation.TOP:
                    {
                        defaultY -= Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
                        break;
                    }
                case DisplayHelper.TaskBarLocation.BOTTOM:
                    {
                        defaultY -= Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
                        break;
                    }
                case DisplayHelper.TaskBarLocation.LEFT:
                    {
                        defaultX -= Screen.PrimaryScreen.Bounds.Width - Screen.PrimaryScreen.WorkingArea.Width;
                        break;
                    }
                case DisplayHelper.TaskBarLocation.RIGHT:
                    {
                        defaultX -= Screen.PrimaryScreen.Bounds.Width - Screen.PrimaryScreen.WorkingArea.Width;
                        break;
                    }
            }

            this.Location = new Point(defaultX, defaultY);

        }

        /// <summary>
        /// Shared sink for log events from the device manager and all three services; everything
        /// ends in writeLog.
        /// </summary>
        private void MsTeamsService_WriteMsgLog(object sender, string msg)
        {
            writeLog(msg);
        }

        #endregion

        #region EVENTS

        private void MsTeamsService_ScreenCaptureEvent(object sender, Bitmap bitmap)
        {
            // The capture it replaces is released on the UI thread, after any paint that uses it.
            Image previous = pictureBox1.Image;
            // Each capture stays owned by the picture box until the next capture replaces it and
            // it is disposed in turn.
            pictureBox1.Image = bitmap;
            if (previous != null)
            {
                BeginInvoke(new Action(previous.Dispose));
            }
        }

        /// <summary>
        /// The new user info is stored in the UserInfoKey registry value, and the gateway is told
        /// through the remote object's Str, set to userinfo_changed.
        /// </summary>
        private void MsGraphAPI_UserInfoChanged(object sender, string newUserInfo)
        {
            //userinfo_changed
            writeLog("MS Graph API User Info Changed: " + newUserInfo);

            // Register
            DndRegisterMgr.AddRegistryKey("UserInfoKey", newUserInfo);
            writeLog("MS Graph API User Info Saved to Registry: " + newUserInfo);

            // Gateway
            if (VELTELOR_DND_RObject != null)
            {
                VELTELOR_DND_RObject.Str = "userinfo_changed";
            }
        }

        /// <summary>
        /// Handles presence from the Graph service. Events are ignored unless Teams mode is on, a
        /// device is present and the Teams process has been seen. The call state picks the branch:
        /// Idle maps presence to an LED byte or moves to Active on a call activity, Incoming only
        /// moves to Active, Active returns to Idle with an LED byte on any non-call activity, and
        /// Outgoing or Ended only log.
        /// </summary>
        private void SERVER_PresenceEvent(object sender, string Activity)
        {
            if (mCurrentMode != MODE_MSTEAMS)
            {
                writeLog("Current Mode is not MS Teams");
                return;
            }

            if (mCurrentDnd == null)
            {
                writeLog("mCurrentDnd is null");
                return;
            }
            if (msTeamsState == MsTeamsState.NotRunning)
            {
                writeLog("MS Teams Not Running");
                return;
            }

            writeLog("SERVER_PresenceEvent Activity :: " + Activity);

            // The local client is checked so Graph can take over from it; once the client is null
            // the handover has happened and Graph events go straight to the call-state logic.
            if (officeIMClient != null)
            {
                if (officeIMClient.isRunning)
                {
                    // Graph's Unknown hands over to Graph only when the local client has lost the
                    // presence too; a local client that still reports one keeps running.
                    if (Activity.Equals("Unknown") && officeIMClient.currentActivity.Equals("Unknown"))
                    {
                        // Stop the local client
                        officeIMClient.Stop();
                        officeIMClient.PresenceEvent -= new OfficeIMClient.PresenceEventHandler(DLL_PresenceEvent);
                        officeIMClient.WriteLogEvent -= new OfficeIMClient.WriteLogEventHandler(MsTeamsService_WriteMsgLog);
                        officeIMClient = null;

                        // After the handover later presence comes only from Graph, and
                        // setCurrentAvailabilityByLocalDll reads msGraphAPI.currentActivity.
                        msGraphAPI.Start();
                        return;
                    }
                }
            }
            else
                writeLog("officeIMClient is null");

            // Bytes 34, 35, 36, 41 and 37 are the values the command map gives AvailavilityFree,
            // AvailavilityBusy, AvailavilityDoNotDsitribute, AvailavilityAway and AvailavilityOff.
            // Call activities only change the state and send no byte from here. Unlisted strings,
            // such as Unknown while the local client still runs, only log.
            if (msTeamsService.gCallState == (int)CallState.Idle)
            {
                writeLog("MS Teams Call State is Idle Activity" + Activity);
                if (Activity.Equals("Free"))
                {
                    mCurrentDnd.SetDNDCmd(34);
                }
                else if (Activity.Equals("Available"))
                {
                    mCurrentDnd.SetDNDCmd(34);
                }
                else if (Activity.Equals("Busy"))
                {
                    mCurrentDnd.SetDNDCmd(35);
                }
                else if (Activity.Equals("DoNotDisturb"))
                {
                    mCurrentDnd.SetDNDCmd(36);
                }
                else if (Activity.Equals("Presenting"))
                {
                    mCurrentDnd.SetDNDCmd(36);
                }
                else if (Activity.Equals("BeRightBack"))
                {
                    mCurrentDnd.SetDNDCmd(41);
                }
                else if (Activity.Equals("Away"))
                {
                    mCurrentDnd.SetDNDCmd(41);
                }
                else if (Activity.Equals("OffWork"))
                {
                    mCurrentDnd.SetDNDCmd(37);
                }
                else if (Activity.Equals("Offline"))
                {
                    mCurrentDnd.SetDNDCmd(37);
                }
                else if (Activity.Equals("on-the-phone"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InACall"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InAMeeting"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                writeLog("DLL Base Presence Event Changed " + Activity);
            }
            else if (msTeamsService.gCallState == (int)CallState.Incoming)
            {
                // While a call rings, presence strings other than the three call activities are
                // ignored, so presence does not overwrite the incoming-call LED.
                if (Activity.Equals("on-the-phone"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InACall"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }

                else if (Activity.Equals("InAMeeting"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }

            }
            else if (msTeamsService.gCallState == (int)CallState.Active)
            {
                // As in DLL_PresenceEvent, any string other than on-the-phone, InACall and
                // InAMeeting ends the Active state.
                if ((!Activity.Equals("on-the-phone")) && (!Activity.Equals("InACall")) && (!Activity.Equals("InAMeeting")))
                {
                    // The state returns to Idle before the LED byte, so the next presence event
                    // goes through the Idle branch. Example: Active then Busy gives Idle and byte
                    // 35; Active then Unknown gives Idle and no byte.
                    msTeamsService.gCallState = (int)CallState.Idle;

                    if (Activity.Equals("Free"))
                    {
                        mCurrentDnd.SetDNDCmd(34);
                    }
                    else if (Activity.Equals("Available"))
                    {
                        mCurrentDnd.SetDNDCmd(34);
                    }
                    else if (Activity.Equals("Busy"))
                    {
                        mCurrentDnd.SetDNDCmd(35);
                    }
                    else if (Activity.Equals("DoNotDisturb"))
                    {
                        mCurrentDnd.SetDNDCmd(36);
                    }
                    else if (Activity.Equals("Presenting"))
                    {
                        mCurrentDnd.SetDNDCmd(36);
                    }
                    else if (Activity.Equals("BeRightBack"))
                    {
                        mCurrentDnd.SetDNDCmd(41);
                    }
                    else if (Activity.Equals("Away"))
                    {
                        mCurrentDnd.SetDNDCmd(41);
                    }
                    else if (Activity.Equals("Offline"))
                    {
                        mCurrentDnd.SetDNDCmd(37);
                    }
                    else if (Activity.Equals("OffWork"))
                    {
                        mCurrentDnd.SetDNDCmd(37);
                    }
                }

            }
            else
            {
                // Outgoing and Ended reach this branch and only log.
                writeLog("MS Teams Call State is not Idle !!! NOT WORKING WITH DEVICE ");
            }
        }

        /// <summary>
        /// Same gating and call-state logic as SERVER_PresenceEvent, for presence from the local
        /// client. The handover differs: any Unknown from a running local client drops it and
        /// starts Graph, without checking Graph's own value.
        /// </summary>
        private void DLL_PresenceEvent(object sender, string Activity)
        {
            if (mCurrentMode != MODE_MSTEAMS)
            {
                writeLog("Current Mode is not MS Teams");
                return;
            }

            if (mCurrentDnd == null)
            {
                writeLog("mCurrentDnd is null");
                return;
            }
            if (msTeamsState == MsTeamsState.NotRunning)
            {
                writeLog("MS Teams Not Running");
                return;
            }

            writeLog("DLL_PresenceEvent Activity :: " + Activity);

            if (officeIMClient != null)
            {
                if (officeIMClient.isRunning)
                {
                    // The handler unsubscribes itself from the client that raised this event and
                    // returns, so an Unknown never changes the call state or the LED.
                    if (Activity.Equals("Unknown"))
                    {
                        // Stop the local client
                        officeIMClient.Stop();
                        officeIMClient.PresenceEvent -= new OfficeIMClient.PresenceEventHandler(DLL_PresenceEvent);
                        officeIMClient.WriteLogEvent -= new OfficeIMClient.WriteLogEventHandler(MsTeamsService_WriteMsgLog);
                        officeIMClient = null;

                        msGraphAPI.Start();
                        return;
                    }
                }
            }
            else
                writeLog("officeIMClient is null");

            // Same mapping as the Graph handler, including Available as byte 34.
            if (msTeamsService.gCallState == (int)CallState.Idle)
            {
                writeLog("MS Teams Call State is Idle Activity" + Activity);
                if (Activity.Equals("Free"))
                {
                    mCurrentDnd.SetDNDCmd(34);
                }
                else if (Activity.Equals("Available"))
                {
                    mCurrentDnd.SetDNDCmd(34);
                }
                else if (Activity.Equals("Busy"))
                {
                    mCurrentDnd.SetDNDCmd(35);
                }
                else if (Activity.Equals("DoNotDisturb"))
                {
                    mCurrentDnd.SetDNDCmd(36);
                }
                else if (Activity.Equals("Presenting"))
                {
                    mCurrentDnd.SetDNDCmd(36);
                }
                else if (Activity.Equals("BeRightBack"))
                {
                    mCurrentDnd.SetDNDCmd(41);
                }
                else if (Activity.Equals("Away"))
                {
                    mCurrentDnd.SetDNDCmd(41);
                }
                else if (Activity.Equals("Offline"))
                {
                    mCurrentDnd.SetDNDCmd(37);
                }
                else if (Activity.Equals("OffWork"))
                {
                    mCurrentDnd.SetDNDCmd(37);
                }
                else if (Activity.Equals("on-the-phone"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InACall"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InAMeeting"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                writeLog("DLL Base Presence Event Changed " + Activity);
            }
            else if (msTeamsService.gCallState == (int)CallState.Incoming)
            {
                if (Activity.Equals("on-the-phone"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }
                else if (Activity.Equals("InACall"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }

                else if (Activity.Equals("InAMeeting"))
                {
                    msTeamsService.gCallState = (int)CallState.Active;
                }

            }
            else if (msTeamsService.gCallState == (int)CallState.Active)
            {
                // Leaves Active exactly as the Graph handler does: any non-call activity resets to
                // Idle and then sets the colour.
                if ((!Activity.Equals("on-the-phone")) && (!Activity.Equals("InACall")) && (!Activity.Equals("InAMeeting")))
                {
                    msTeamsService.gCallState = (int)CallState.Idle;

                    if (Activity.Equals("Free"))
                    {
                        mCurrentDnd.SetDNDCmd(34);
                    }
                    else if (Activity.Equals("Available"))
                    {
                        mCurrentDnd.SetDNDCmd(34);
                    }
                    else if (Activity.Equals("Busy"))
                    {
                        mCurrentDnd.SetDNDCmd(35);
                    }
                    else if (Activity.Equals("DoNotDisturb"))
                    {
                        mCurrentDnd.SetDNDCmd(36);
                    }
                    else if (Activity.Equals("Presenting"))
                    {
                        mCurrentDnd.SetDNDCmd(36);
                    }
                    else if (Activity.Equals("BeRightBack"))
                    {
                        mCurrentDnd.SetDNDCmd(41);
                    }
                    else if (Activity.Equals("Away"))
                    {
                        mCurrentDnd.SetDNDCmd(41);
                    }
                    else if (Activity.Equals("Offline"))
                    {
                        mCurrentDnd.SetDNDCmd(37);
                    }
                    else if (Activity.Equals("OffWork"))
                    {
                        mCurrentDnd.SetDNDCmd(37);
                    }
                }

            }
            else
            {
                writeLog("MS Teams Call State is not Idle !!! NOT WORKING WITH DEVICE ");
            }
        }

        /// <summary>
        /// Turns call-state changes from the window service into device bytes: Incoming sends 18,
        /// Active 19 and Ended 21, the values the map gives IncommingCallOn, OffHookOn and
        /// CancelCallOn. Idle re-sends the current presence colour, and Outgoing sends nothing and
        /// logs an empty description.
        /// </summary>
        private void MsTeamsService_CallStateChanged(object sender, CallState newState)
        {
            writeLog("forMain Call State Changed: newState " + newState.ToString());

            // In debug builds the mode check only logs and the event still drives the device in
            // any mode; release builds return here.
            if (mCurrentMode != MODE_MSTEAMS)
            {
                if (isDebug)
                {
                    writeLog("Current Mode is not MS Teams");

                }
                else
                {
                    return;
                }
            }

            if (mCurrentDnd == null)
            {
                writeLog("mCurrentDnd is null");
                return;
            }

            string newCallStatedesc = "";

            if (newState == CallState.Idle)
            {
                newCallStatedesc = "Idle and update Presence state";
                // Idle restores the presence colour from whichever client is active, since the LED
                // still shows the last call byte.
                setCurrentAvailabilityByLocalDll();
            }
            else if (newState == CallState.Incoming)
            {
                writeLog("Call Incoming");

                newCallStatedesc = "Incoming Call";

                mCurrentDnd.SetDNDCmd(18);
            }
            else if (newState == CallState.Outgoing)
            {

            }
            else if (newState == CallState.Active)
            {
                newCallStatedesc = "Hook Off";

                mCurrentDnd.SetDNDCmd(19);
            }
            else if (newState == CallState.Ended)
            {
                newCallStatedesc = "Cancel Call";


                // The LED shows the call has ended until the next presence change
                mCurrentDnd.SetDNDCmd(21);
            }

            writeLog("MS Teams CallStateChanged " + newCallStatedesc);
        }
        #endregion

        #region MS Teams Services Management

        /// <summary>
        /// Initialize MS Teams services
        /// </summary>
        private void InitializeMsTeamsServices()
        {

            // Creates the window service, the local client and the Graph service, subscribes this
            // form to their events, and starts all three after a 5-second delay.
            writeLog("Initializing MS Teams Services...");

            // MS Teams window service
            msTeamsService = new MsTeamsService();
            // Display logging of the services starts on here regardless of the check boxes; a box
            // changes it only when it is toggled.
            msTeamsService.setCheckedDisplayLog(true);
            msTeamsService.CallStateChanged += MsTeamsService_CallStateChanged;
            msTeamsService.ScreenCapture += MsTeamsService_ScreenCaptureEvent;
            msTeamsService.WriteMsgLog += MsTeamsService_WriteMsgLog;


            officeIMClient = new OfficeIMClient();
            officeIMClient.PresenceEvent += new OfficeIMClient.PresenceEventHandler(DLL_PresenceEvent);
            officeIMClient.WriteLogEvent += new OfficeIMClient.WriteLogEventHandler(MsTeamsService_WriteMsgLog);


            // MS Graph API
            msGraphAPI = new MsGraphApiTest.MsGraphAPI();
            msGraphAPI.setCheckedDisplayLog(true);
            msGraphAPI.WriteMsgLog += MsTeamsService_WriteMsgLog;
            msGraphAPI.PresenceEvent += new MsGraphApiTest.MsGraphAPI.PresenceEventHandler(SERVER_PresenceEvent);
            msGraphAPI.UserInfoChanged += MsGraphAPI_UserInfoChanged;

            // Start the MS Teams services
            Task.Delay(MSTEAMS_INITIALIZATION_DELAY_MS).ContinueWith(t =>
            {
                // The continuation runs on a thread-pool thread, so the start calls run off the UI
                // thread while writeLog marshals itself. All three services start in every mode;
                // non-Teams mode forces NotRunning so they receive that state.
                writeLog("Starting MS Teams Services...");
                msTeamsService.StartService();
                officeIMClient.Start();
                msGraphAPI.Start();

                // Only activate MS Teams services if current mode is MS Teams mode
                if (mCurrentMode == MODE_MSTEAMS)
                {
                    writeLog("MS Teams Mode - Services Active");
                    // With Teams already open, about five one-second ticks have passed by now, so
                    // the services usually receive Running.
                    UpdateMsTeamsStateToServices();
                }
                else
                {
                    writeLog("Non-MS Teams Mode - Services Inactive");
                    msTeamsState = MsTeamsState.NotRunning;
                    UpdateMsTeamsStateToServices();
                }
            });

            
        }

        /// <summary>
        /// Tells each service the current MS Teams state
        /// </summary>
        private void UpdateMsTeamsStateToServices()
        {
            // officeIMClient becomes null after the Graph handover and CleanupMsTeamsServices
            // clears all three, so each service is checked before it is told the state.
            if (msGraphAPI != null)
            {
                msGraphAPI.setCurrentMsTeamsState(msTeamsState);
            }
            if (msTeamsService != null)
            {
                msTeamsService.setCurrentMsTeamsState(msTeamsState);
            }
            if (officeIMClient != null)
            {
                officeIMClient.setCurrentMsTeamsState(msTeamsState);
            }
        }

        /// <summary>
        /// Stops the MS Teams services and detaches their handlers
        /// </summary>
        private void CleanupMsTeamsServices()
        {

            if (msTeamsService != null)
            {
                // For each service the order is stop, detach this form's handlers, dispose and
                // clear; the local client is only stopped, detached and cleared.
                msTeamsService.StopService();
                msTeamsService.CallStateChanged -= MsTeamsService_CallStateChanged;
                msTeamsService.ScreenCapture -= MsTeamsService_ScreenCaptureEvent;
                msTeamsService.WriteMsgLog -= MsTeamsService_WriteMsgLog;
                msTeamsService.Dispose();
                msTeamsService = null;
            }

            if (officeIMClient != null)
            {
                officeIMClient.Stop();
                officeIMClient.PresenceEvent -= new OfficeIMClient.PresenceEventHandler(DLL_PresenceEvent);
                officeIMClient.WriteLogEvent -= new OfficeIMClient.WriteLogEventHandler(MsTeamsService_WriteMsgLog);
                officeIMClient = null;
            }
            if (msGraphAPI != null)
            {
                msGraphAPI.WriteMsgLog -= MsTeamsService_WriteMsgLog;
                msGraphAPI.PresenceEvent -= new MsGraphApiTest.MsGraphAPI.PresenceEventHandler(SERVER_PresenceEvent);
                msGraphAPI.UserInfoChanged -= MsGraphAPI_UserInfoChanged;
                msGraphAPI.Dispose();
                msGraphAPI = null;
            }
        }

        #endregion

        /// <summary>
        /// Sets the LED from the current presence
        /// </summary>
        private void setCurrentAvailabilityByLocalDll()
        {
            string currentActivity = "";
            // The local client's presence is preferred while it runs, and Graph is used otherwise,
            // also once the local client has been dropped for Graph. Only the strings below
            // produce a command; Available and any other value leave the LED unchanged.
            if (officeIMClient != null && officeIMClient.isRunning)
            {
                currentActivity = officeIMClient.currentActivity;
            }
            else
            {
                currentActivity = msGraphAPI.currentActivity;
            }
            // The bytes match the presence handlers: 34 for Free, 35 for Busy, 36 for DoNotDisturb
            // and Presenting, 41 for BeRightBack and Away, 37 for Offline and OffWork.
            if (currentActivity.Equals("Free"))
            {
                mCurrentDnd.SetDNDCmd(34);
            }
            else if (currentActivity.Equals("Busy"))
            {
                mCurrentDnd.SetDNDCmd(35);
            }
            else if (currentActivity.Equals("DoNotDisturb"))
            {
                mCurrentDnd.SetDNDCmd(36);
            }
            else if (currentActivity.Equals("Presenting"))
            {
                mCurrentDnd.SetDNDCmd(36);
            }
            else if (currentActivity.Equals("BeRightBack"))
            {
                mCurrentDnd.SetDNDCmd(41);
            }
            else if (currentActivity.Equals("Away"))
            {
                mCurrentDnd.SetDNDCmd(41);
            }
            else if (currentActivity.Equals("Offline"))
            {
                mCurrentDnd.SetDNDCmd(37);
            }
            else if (currentActivity.Equals("OffWork"))
            {
                mCurrentDnd.SetDNDCmd(37);
            }

        }


        /// <summary>
        /// Runs once a second on the UI thread. A pending restart request ends the tick early;
        /// otherwise the Teams process state is refreshed before gateway messages are handled.
        /// </summary>
        private void timerIPC_Tick(object sender, EventArgs e)
        {
            if (CheckAndHandleRestart())
                return;

            //MS Teams process state
            UpdateMsTeamsProcessState();

            // IPC messages
            HandleIPCCommunication();
        }

        private bool CheckAndHandleRestart()
        {
            // The flag leads only to CloseApplication, which stops the timers and exits.
            if (isNeedToRestart)
            {
                writeLog("Restart Application");
                isNeedToRestart = false;
                CloseApplication();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tracks the MS Teams process
        /// </summary>
        private void UpdateMsTeamsProcessState()
        {
            // Only MS Teams mode watches the process
            if (mCurrentMode != MODE_MSTEAMS)
            {
                // In manual mode the state is forced to NotRunning and pushed to the services on
                // every tick.
                msTeamsState = MsTeamsState.NotRunning;
                UpdateMsTeamsStateToServices();
                return;
            }

            // Is MS Teams running?
            if (System.Diagnostics.Process.GetProcessesByName("ms-teams").Length != 0)
            {
                // Any process named ms-teams counts; GetProcessesByName matches the name without
                // the .exe extension.
                HandleMsTeamsRunning();
            }
            else
            {
                HandleMsTeamsNotRunning();
            }
        }

        /// <summary>
        /// MS Teams is running: NotRunning, Starting, then Running
        /// </summary>
        private void HandleMsTeamsRunning()
        {
            // Trace: tick 1 moves NotRunning to Starting; ticks 2, 3 and 4 raise StartingCount to
            // 1, 2 and 3, and the fourth sets Running and resets the count. Running then stays
            // until a tick finds no process. A count left when the process vanishes during
            // Starting is kept, so the next start reaches Running sooner.
            if (msTeamsState == MsTeamsState.NotRunning)
            {
                msTeamsState = MsTeamsState.Starting;
                writeLog("MS Teams Starting");
            }
            else if (msTeamsState == MsTeamsState.Starting)
            {
                StartingCount += 1;
                writeLog("MS Teams Running");
                if (StartingCount >= MSTEAMS_STARTING_COUNT_THRESHOLD)
                {
                    StartingCount = 0;
                    msTeamsState = MsTeamsState.Running;
                }
            }

            // Tell the services the MS Teams state
            UpdateMsTeamsStateToServices();

            // UserInfo check
            CheckUserInfoConsistency();
        }

        /// <summary>
        /// MS Teams is not running
        /// </summary>
        private void HandleMsTeamsNotRunning()
        {
            // The state drops straight to NotRunning from any state, and byte 37, LedOff in the
            // map, is sent on every tick the process is missing, which also replaces any presence
            // colour.
            msTeamsState = MsTeamsState.NotRunning;
            writeLog("MS Teams Not Running");

            // Tell the services the MS Teams state
            UpdateMsTeamsStateToServices();

            // Switch the LED off
            if (mCurrentDnd != null)
            {
                mCurrentDnd.SetDNDCmd(37);
            }
        }

        /// <summary>
        /// Compares the user info of the Graph and local clients
        /// </summary>
        private void CheckUserInfoConsistency()
        {
            // Both user-info strings must be non-empty before they are compared.
            if (msGraphAPI != null && officeIMClient != null &&
                msGraphAPI.userinfo.Length > 0 && officeIMClient.userInfo.Length > 0)
            {
                string graphInfo = msGraphAPI.userinfo;
                string dllInfo = officeIMClient.userInfo;

                bool isMatching = graphInfo.Equals(dllInfo);
            }
        }

        /// <summary>
        /// Handles the IPC messages from the gateway
        /// </summary>
        private void HandleIPCCommunication()
        {
            try
            {
                // Nothing is done until InitializeIPC has created the remote object; FormClosing
                // sets it back to null.
                if (VELTELOR_DND_RObject == null)
                {
                    return;
                }

                // A message from the gateway
                if (VELTELOR_DND_RObject.MsgFromGateway.Length > 0)
                {
                    // The message is cleared only after DrasaVoRPCCommand returns; if it throws,
                    // the catch below runs, the message stays, and the next tick closes the
                    // application before reading it again.
                    writeLog("IPC Message Received: " + VELTELOR_DND_RObject.MsgFromGateway);
                    DrasaVoRPCCommand();
                    VELTELOR_DND_RObject.MsgFromGateway = "";
                }

                // Every 10 s
                UpdatePeriodicStatus();
            }
            catch (System.Exception ex)
            {
                // Any exception from message handling or the periodic block is logged and becomes
                // a shutdown on the next tick.
                writeLog("IPC Timer Error: " + ex.Message);
                writeLog("Application Exit");
                isNeedToRestart = true;
            }
        }

        /// <summary>
        /// The status block that runs about every 10 s
        /// </summary>
        private void UpdatePeriodicStatus()
        {
            // With the one-second timer, ticks 1 to 9 only count and tick 10 resets the count to 0
            // and builds the status. The JSON takes userinfo from Graph first, then from the local
            // client, else Unavailable.
            tenSecondCount += 1;
            if (tenSecondCount >= IPC_POLLING_INTERVAL_SECONDS)
            {
                tenSecondCount = 0;
                if (mCurrentDnd != null)
                {
                    // getDndInfo supplies the device part of the status object.
                    JObject json = mCurrentDnd.getDndInfo();

                    // userinfo from Graph, else from the local client
                    if (msGraphAPI != null && msGraphAPI.userinfo != "")
                    {
                        json["userinfo"] = msGraphAPI.userinfo;
                    }
                    else if (officeIMClient != null && officeIMClient.userInfo != "")
                    {
                        json["userinfo"] = officeIMClient.userInfo;
                    }
                    else
                    {
                        json["userinfo"] = "Unavailable";
                    }
                }
            }
        }

        /// <summary>
        /// The tooltip follows the mouse and shows the assembly version at the pointer.
        /// </summary>
        private void FormMain_MouseMove(object sender, MouseEventArgs e)
        {
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            toolTip1.Show($"VELTELOR Dongle v{version}", this, e.Location);
        }


        /// <summary>
        /// Runs when CloseApplication closes the form or the user closes it. It first removes the
        /// constructor's registrations, then releases the device, the gateway client and the
        /// services, and stops the timers last; the device, gateway and service steps check for
        /// null, so a load that ended early still passes through.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {

            // USB notifications
            UsbNotification.UnregisterUsbDeviceNotification();
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;

            // DND device
            if (mCurrentDnd != null)
            {
                mCurrentDnd.WriteMsgLog -= MsTeamsService_WriteMsgLog;
                mCurrentDnd.Dispose();
            }


            // Gateway
            if (VELTELOR_DND_RObject != null)
            {
                writeLog("FormMain_FormClosing");
                RemoteObject.CloseClient();
                VELTELOR_DND_RObject = null;
            }


            // MS Teams



            if (msTeamsService != null)
            {
                msTeamsService.StopService();
            }

            if (officeIMClient != null)
            {
                officeIMClient.Stop();
                officeIMClient.PresenceEvent -= new OfficeIMClient.PresenceEventHandler(DLL_PresenceEvent);
                officeIMClient.WriteLogEvent -= new OfficeIMClient.WriteLogEventHandler(MsTeamsService_WriteMsgLog);
                officeIMClient = null;
            }


            timerDisappearForm?.Stop();
            timerIPC?.Stop();
        }


        #region Gateway commands



        /// <summary>
        /// VELTELOR Gateway RPC command
        /// </summary>
        private void DrasaVoRPCCommand()
        {
            // Commands are tried in order: an exact key of the command map sends its byte, a
            // Setting_OPT_ prefix rereads the mode, and logout_teams_account asks Graph to log
            // out; anything else is ignored. With no device every command is dropped, logout and
            // mode changes included, and the caller still clears the message.
            if (VELTELOR_DND_RObject.MsgFromGateway.Length == 0)
                return;

            if (mCurrentDnd == null)
                return;

            string command = VELTELOR_DND_RObject.MsgFromGateway;

            // LED and other device commands
            if (_ipcCommandMap.TryGetValue(command, out byte ledCommand))
            {
                mCurrentDnd.SetDNDCmd(ledCommand);
                return;
            }

            // Setting_OPT_ Logic
            if (command.StartsWith("Setting_OPT_"))
            {
                // The text after Setting_OPT_ is not read; the new mode always comes from the
                // DndMode registry key.
                DNDModeChanged();
                return;
            }

            // MS Teams
            if (command.Equals("logout_teams_account"))
            {
                HandleTeamsLogout();
            }
        }

        /// <summary>
        /// Logs out of the MS Teams account
        /// </summary>
        private void HandleTeamsLogout()
        {
            writeLog("Logout Teams Account");
            if (msGraphAPI != null)
            {
                msGraphAPI.RequestLogOut();
            }
        }

        private void DNDModeChanged()
        {
            // The mode comes from the registry, not from the command; a missing value makes
            // int.Parse throw, and the IPC catch turns that into a shutdown on the next tick.
            string readvalue = DndRegisterMgr.ReadRegistryKey("DndMode");
            int flag = int.Parse(readvalue);

            // An unchanged mode does nothing, not even showing the form.
            if (flag == mCurrentMode)
            {
                return;
            }

            if (!isDebug)
            {
                // In release builds a hidden form is shown for about 5 seconds, as ShowFormBriefly
                // does.
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.Width = FORM_WIDTH;
                    this.Height = FORM_HEIGHT;
                    this.Opacity = FORM_OPACITY_VISIBLE;
                    this.WindowState = FormWindowState.Normal;
                    timerDisappearForm.Start();

                    this.SetFormPosition();
                }
            }

            // This tests the old mode, before the assignment below: going from 0 to 1 sends the
            // default colour once more, while going from 1 to 0 sends nothing here and the colour
            // follows only if the disappear timer was started above and ticks in the new mode.
            if (mCurrentMode != MODE_MSTEAMS)
            {
                if (string.IsNullOrEmpty(defaultColor)) { defaultColor = "GreenLedOn"; }
                setDefaultColor(defaultColor);
            }

            this.mCurrentMode = flag;
            writeLog("Mode Changed: " + readvalue);

            // Control MS Teams services based on new mode
            if (mCurrentMode == MODE_MSTEAMS)
            {
                writeLog("MS Teams Mode Activated - Services Enabled");
                // Entering Teams mode pushes the current state, NotRunning because manual-mode
                // ticks kept it there; the next tick that finds Teams open moves it to Starting.
                UpdateMsTeamsStateToServices();
            }
            else
            {
                writeLog("MS Teams Mode Deactivated - Services Disabled");
                // Leaving Teams mode forces NotRunning at once; each later tick keeps it there.
                msTeamsState = MsTeamsState.NotRunning;
                UpdateMsTeamsStateToServices();
            }
        }
        #endregion

     


 
        #region UI Events

        /// <summary>
        /// Used as a one-shot: it hides the form in release builds, sends the default colour in
        /// manual mode, then stops itself. Because DndInit also starts it, each rescan ends with
        /// the default colour re-sent in manual mode.
        /// </summary>
        private void timerDisappearForm_Tick(object sender, EventArgs e)
        {
            if (!isDebug)
            {
                // Hide the form by minimizing it
                if (this.WindowState != FormWindowState.Minimized)
                {
                    writeLog("Form Window State Minimized");
                    this.Opacity = FORM_OPACITY_HIDDEN;
                    this.WindowState = FormWindowState.Minimized;
                }

            }
            else
            {
                writeLog("Form Window State Minimized");
            }

            // Manual mode: the default colour goes to the device
            if (mCurrentMode != MODE_MSTEAMS)
            {
                if (string.IsNullOrEmpty(defaultColor)) { defaultColor = "GreenLedOn"; }
                setDefaultColor(defaultColor);
            }
            // Stopping here means the 5000 ms interval elapses only once per Start.
            timerDisappearForm.Stop();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            CloseApplication();
        }

        #endregion
        /// <summary>
        /// The colour is a key of the command map, for example GreenLedOn gives byte 34; a name not
        /// in the map is only logged and nothing is sent.
        /// </summary>
        void setDefaultColor(string color)
        {
            if (mCurrentDnd == null)
            {
                writeLog("mCurrentDnd is null");
                return;
            }

            writeLog("Set Default Color: " + color);

            // LED colour command
            if (_ipcCommandMap.TryGetValue(color, out byte colorCommand))
            {
                mCurrentDnd.SetDNDCmd(colorCommand);
            }
            else
            {
                writeLog("Unknown color command: " + color);
            }
        }

        /// <summary>
        /// Affects only the current manager; DndInit copies the box's state into each manager it
        /// creates later.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (mCurrentDnd != null)
                mCurrentDnd.SetIsCheckedDisplayLog(ckbDratezo.Checked);
        }

        /// <summary>
        /// Switches the Graph service's display log to match its box.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            msGraphAPI.setCheckedDisplayLog(ckbGraphApi.Checked);
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {

            msTeamsService.setCheckedDisplayLog(ckbTeamsService.Checked);
        }

        /// <summary>
        /// While checked, writeLog drops everything, device and service messages included.
        /// </summary>
        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox4.Checked)
                isDisplayLogStop = true;
            else
                isDisplayLogStop = false;
        }
    }
}
