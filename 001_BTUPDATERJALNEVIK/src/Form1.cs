/*
 * Runs a firmware upgrade of a HID headset. Load looks through a fixed VID/PID list, opens the
 * first match, registers for device notifications and builds the image path from the temp folder.
 * A 500 ms timer then drives two phases chosen by isUpgrading: while false it polls for the
 * device, connects through HidDfu and starts the upgrade; while true it polls result and progress
 * until an error or 100. WndProc handles device-change messages and can end a running upgrade as a
 * failure through Usb_DeviceRemoved. Each success or failure path in the timer writes "close" to a
 * status file and exits the application.
 */
using System;
using System.Windows.Forms;
using HidDfuAPI;
using System.Threading;
using System.IO;
using HIDInterface;
using BTUpdater_Gateway.Properties;

namespace BTUPDATERJALNEVIK
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Signature matching updateGUI, so the call can be queued onto the UI thread.
        /// </summary>
        internal delegate void updateGUIDele(string devicename, string deviceversion);

        /// <summary>
        /// Puts the name with its version in the text box, or a no-device message when the name is
        /// empty, and shows the picture for either of the two known model names; any other name
        /// keeps the current picture.
        /// </summary>
        public void updateGUI(string devicename, string deviceversion)
        {
            // Off the UI thread, the call is re-queued with BeginInvoke and this call returns at
            // once, so the controls change later on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new updateGUIDele(this.updateGUI), new object[] { devicename, deviceversion });
                return;
            }
            if (devicename.Length == 0)
            {
                lbDeviceName.Text = "No Device is connected";
                pbDeviceModel.Image = Resources.NOUSB;

            }
            else
            {
                // For example, product "BT-700Q" with version text "0123" shows "BT-700Q (0123)";
                // callers pass the version already formatted as four hex digits.
                lbDeviceName.Text = devicename + " (" + deviceversion + ")";
                if (devicename.Equals("BT-700Q") == true)
                {
                    pbDeviceModel.Image = Resources.BT_700Q;
                }
                else if (devicename.Equals("BT-500D") == true)
                {
                    pbDeviceModel.Image = Resources.BT500D;
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_DEVICECHANGE = 0x219;
            const int DBT_DEVICEARRIVAL = 0x8000;
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            // Only device-change messages are examined here, and every message still reaches
            // base.WndProc at the end.
            if (m.Msg == WM_DEVICECHANGE)
            {
                int w = (int)m.WParam;

                switch (w)
                {
                    case DBT_DEVICEARRIVAL:
                        // While upgrading with the bar at exactly 95, an arrival is only logged.
                        if ((isUpgrading == true) && (progressBar1.Value == 95))
                        {
                            Console.WriteLine("Firmware is Updating. No Need Further Processing");
                        }
                        else if ((isAddedCalled == false) && (devices.Length != 0))
                        {
                            isAddedCalled = true;
                            Thread.Sleep(1000);
                            Console.WriteLine("DbtDeviceremovecomplete isAddedCalled");

                            // IsBackground keeps this short-lived thread from holding the process
                            // open.
                            Thread th = new Thread(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                Thread.Sleep(500);
                                isAddedCalled = false;
                            });
                            th.Start();
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        // The same 95 percent guard as for arrivals, so a removal in that state
                        // does not end the upgrade.
                        if ((isUpgrading == true) && (progressBar1.Value == 95))
                        {
                            Console.WriteLine("Firmware is Updating. Please Wait");
                        }
                        else if ((isRemovedCalled == false) && (devices.Length != 0))
                        {
                            isRemovedCalled = true;
                            Console.WriteLine("DbtDeviceremovecomplete isRemovedCalled");

                            Usb_DeviceRemoved();

                            // Cleared only after Usb_DeviceRemoved, because that method reads
                            // isUpgrading to decide whether to fail.
                            isUpgrading = false;
                            Thread th = new Thread(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                Thread.Sleep(500);
                                isRemovedCalled = false;
                            });
                            th.Start();
                        }
                        break;
                };
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Holds the latest getConnectedDevices result, replaced by Load and by each idle tick.
        /// </summary>
        private HIDDevice.interfaceDetails[] devices;
        private HIDDevice device;
        /// <summary>
        /// Default image file name; Load puts the temp path in front of it unless a command-line
        /// argument takes its place.
        /// </summary>
        private String binFilename = "BTHeadset_20210428_0122.bin";
        
        /// <summary>
        /// UInt16.MaxValue in either field means Load found no matching device.
        /// </summary>
        private UInt16 deviceVID;
        private UInt16 devicePID;
        private bool isRemoved;
        /// <summary>
        /// Selects the timer phase: false waits for the device and starts the upgrade, true watches
        /// result and progress.
        /// </summary>
        private bool isUpgrading;
        private bool isAddedCalled;
        private bool isRemovedCalled;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Entry j of VIDList pairs with entry j of PIDList; the loop stops at the first pair
            // with a connected device.
            UInt16[] VIDList = {
                0x2EA1,
                0x2EA1,
                0x2EA1
            };
            UInt16[] PIDList = {
                0x0422,
                0x0423,
                0x0425
            };
            WriteStatus("start");

            deviceVID = UInt16.MaxValue;
            devicePID = UInt16.MaxValue;
            for (int j = 0; j < VIDList.Length; j++)
            {

                devices = HIDDevice.getConnectedDevices(VIDList[j], PIDList[j], 0xFF00);
                if (devices.Length != 0)
                {
                    deviceVID = VIDList[j];
                    devicePID = PIDList[j];
                    break;
                }
            }
            // With no match the timer stops, "close" is written and the application exits before
            // any handle is opened.
            if ((deviceVID == UInt16.MaxValue) || (devicePID == UInt16.MaxValue))
            {
                Mytimer_Tick.Stop();
                Console.WriteLine("xxxxxxxxxxxxxxxxx NO Device!!!");
                MessageBox.Show("No Device. Try later.");
                WriteStatus("close");
                System.Windows.Forms.Application.Exit();
                return;
            }

            // Only the first interface of the matched list is opened.
            device = new HIDDevice(devices[0].devicePath, true);

            isUpgrading = false;
            // Registering the window handle with the device's interface class GUID is what lets
            // WndProc receive arrival and removal messages.
            UsbNotification.RegisterUsbDeviceNotification(this.Handle, devices[0].InterfaceClassGuid);
            Console.WriteLine($"get current version : {devices[0].versionNumber:X4}");
            Console.WriteLine($"get current VID : {deviceVID:X4}");
            Console.WriteLine($"get current PID : {devicePID:X4}");
            Console.WriteLine($"get current product : {devices[0].product}");
            Console.WriteLine($"get current Serial Number : {devices[0].serialNumber:X4}");
            Console.WriteLine($"get current Usage Page : {devices[0].UsagePage:X4}");

            updateGUI(devices[0].product, devices[0].versionNumber.ToString("X4"));

            lbVIDPID.Text = "VID : " + devices[0].VID.ToString("X4") + ",   PID : " + devices[0].PID.ToString("X4");
            // Index 0 of the arguments is the program path, so index 1 is the first user argument,
            // taken as a file name in the temp folder; for example "fw.bin" becomes GetTempPath()
            // + "fw.bin".
            String[] cmdargs = Environment.GetCommandLineArgs();
            if (cmdargs.Length > 1)
            {
                binFilename = Path.GetTempPath() + cmdargs[1];
                Console.WriteLine($"Binary Filename : {binFilename}");
            }
            else
            {
                binFilename = Path.GetTempPath() + binFilename;
            }
            Console.WriteLine($"Binary Filename : {binFilename}");

            Console.WriteLine("Enter DFU Mode");
            // The designer already enables the timer, so Start only runs when it is still enabled
            // and does not restart a stopped timer.
            if (Mytimer_Tick.Enabled == true)
            {
                Mytimer_Tick.Start();
            }
        }

        /// <summary>
        /// Closes the HID handle. A removal or DFU error during an upgrade counts as a failure and
        /// exits the app.
        /// </summary>
        private void Usb_DeviceRemoved()
        {
            if (device != null)
            {
                device.close();
            }
            if (isUpgrading == true)
            {
                // The bar is reset only when it reads exactly 99; other values are left as they
                // are.
                if ((isUpgrading == true) && (progressBar1.Value == 99))
                {
                    progressBar1.Value = 0;
                }
                Mytimer_Tick.Stop();
                isUpgrading = false;
                // The DFU session is dropped before the failure box appears and the application
                // exits.
                HidDfu.hidDfuDisconnect();

                MessageBox.Show("Update is failure. Try later.");
                WriteStatus("close");
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// CreateText creates or overwrites the file in the common application data folder, so it
        /// always holds one line, the last status written.
        /// </summary>
        private void WriteStatus(string statusstr)
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            StreamWriter sw = File.CreateText(folder + @"\JalneVikDeviceST");
            //write a line of text to the file
            sw.WriteLine(statusstr);
            sw.Close();
        }

        /// <summary>
        /// Runs every 500 ms; which branch runs depends on isUpgrading.
        /// </summary>
        private void Mytimer_Tick_Tick(object sender, EventArgs e)
        {
            if (isUpgrading == true)
            {
                // Any nonzero result ends the upgrade through the same failure path as a removal.
                int lastresult = HidDfu.hidDfuGetResult();
                Console.WriteLine($"Result={lastresult}");
                // A DFU error ends the upgrade as a failure, as a removal does.
                if (lastresult != 0)
                {
                    Usb_DeviceRemoved();
                    return;
                }
                // The previous value separates a jump from 0 to 100 in one tick from a run that
                // reported progress along the way.
                var lastprogress = progressBar1.Value;
                progressBar1.Value = (int)HidDfu.hidDfuGetProgress();
                Console.WriteLine($"Progress={progressBar1.Value}");
                if (progressBar1.Value == 100)
                {
                    // The timer stops before the result box, so no tick runs while it is open.
                    Mytimer_Tick.Stop();
                    isUpgrading = false;
                    // Reaching 100 straight from 0 is not reported as success; the device is reset
                    // and the user is asked to power-cycle the headset.
                    if (lastprogress == 0)
                    {
                        progressBar1.Value = 0;
                        Thread.Sleep(500);
                        HidDfu.hidDfuResetDevice();
                        HidDfu.hidDfuDisconnect();
                        MessageBox.Show("Please try again after headset power off and on.");
                        WriteStatus("close");
                        System.Windows.Forms.Application.Exit();
                    }
                    else
                    {
                        progressBar1.Value = 0;
                        Thread.Sleep(500);
                        HidDfu.hidDfuResetDevice();
                        HidDfu.hidDfuDisconnect();
                        MessageBox.Show("Upgrade is Successful.");
                        WriteStatus("close");
                        System.Windows.Forms.Application.Exit();
                    }
                }
            }
            else
            {
                // Idle phase: with no device present the tick returns and the next tick tries
                // again.
                devices = HIDDevice.getConnectedDevices(deviceVID, devicePID, 0xFF00);
                if (devices.Length == 0)
                {
                    return;
                }
                Console.WriteLine("DFU Mode USB Added");
                // The handle that Load opened is closed here; Usb_DeviceRemoved only closes a
                // non-null device.
                device?.close();
                device = null;
                isUpgrading = false;

                updateGUI(devices[0].product, devices[0].versionNumber.ToString("X4"));

                // Registers notifications again for the device found now.
                UsbNotification.RegisterUsbDeviceNotification(this.Handle, devices[0].InterfaceClassGuid);

                UInt16 interfaceNumber;
                // Interface 1 is requested; a nonzero result or any other reported interface is
                // treated as failure.
                int result = HidDfu.hidDfuConnect(deviceVID, devicePID, 1, 0xFF00, out interfaceNumber);
                Console.WriteLine($"Device Connect {result} {interfaceNumber}");
                if ((result != 0) || (interfaceNumber != 1))
                {
                    Mytimer_Tick.Stop();
                    MessageBox.Show("Update is failure. Try later.");
                    WriteStatus("close");
                    System.Windows.Forms.Application.Exit();
                    return;
                }
                // isUpgrading is set before the result is checked, so a failed start takes
                // Usb_DeviceRemoved's failure branch.
                result = HidDfu.hidDfuUpgradeBin(binFilename);
                Console.WriteLine($"Start Upgrade={result}");
                isUpgrading = true;
                // An upgrade that does not start fails the same way.
                if (result != 0)
                {
                    Usb_DeviceRemoved();
                }
            }
        }

        /// <summary>
        /// FormClosed and FormClosing have separate overloads that do the same steps, so a close
        /// resets and disconnects the device in both events; the timer stops first so no tick runs
        /// during shutdown.
        /// </summary>
        private void Form1_Close(object sender, FormClosedEventArgs e)
        {
            Mytimer_Tick.Stop();
            isUpgrading = false;
            HidDfu.hidDfuResetDevice();
            HidDfu.hidDfuDisconnect();
        }

        private void Form1_Close(object sender, FormClosingEventArgs e)
        {
            Mytimer_Tick.Stop();
            isUpgrading = false;
            HidDfu.hidDfuResetDevice();
            HidDfu.hidDfuDisconnect();
        }
    }
}
