using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BTUPDATERJALNEVIK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BTUPDATERJALNEVIK.Tests
{
    /// <summary>
    /// Runs the upgrader as Program starts it, on device files of the HID stand-in. Message boxes
    /// are read and answered as a user would, so no test waits on one.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        const string BT500D = "VID=2EA1\nPID=0423\nUsagePage=FF00\nVersion=0102\nSerial=SN1\nProduct=BT-500D\n";
        /// <summary>
        /// A fresh folder per test keeps one test's device, .bin and .log files out of the next.
        /// </summary>
        readonly string devices = Path.Combine(Path.GetTempPath(), "hid-" + Guid.NewGuid().ToString("N"));
        // Form1 takes the image's name from the first command-line argument, under the temp folder.
        readonly string image = Path.GetTempPath() + Environment.GetCommandLineArgs()[1];
        /// <summary>
        /// The upgrader writes its state here; the tests expect "start" while it runs and "close"
        /// after.
        /// </summary>
        readonly string status = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\JalneVikDeviceST";
        readonly List<string> messages = new List<string>();

        public Form1Tests()
        {
            Directory.CreateDirectory(devices);
            Environment.SetEnvironmentVariable("VELTELOR_HID_DEVICES", devices);
        }

        public void Dispose()
        {
            // File.Delete does not throw when a test wrote no image.
            Directory.Delete(devices, true);
            File.Delete(image);
        }

        string Device(string name, string content)
        {
            string path = Path.Combine(devices, name + ".hid");
            File.WriteAllText(path, content);
            return path;
        }

        static T Field<T>(Form form, string name)
        {
            // Private fields are looked up by name, so renaming one in Form1 fails here only at
            // run time.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Runs Program.Main; watch sees the upgrader's window on its UI thread every 100 ms.</summary>
        void Run(Action<Form1> watch = null)
        {
            // Windows Forms needs an STA thread. Main runs its message loop here, so the timer
            // ticks while the upgrader is open.
            Thread ui = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Copied first because closing a form changes Application.OpenForms, and
                    // enumerating a changed collection throws.
                    foreach (Form form in new List<Form>(ApplicationOpenForms()))
                    {
                        // A form owned by another thread must not be touched from this one.
                        if (form.InvokeRequired)
                            continue;
                        if (form is Form1 upgrader)
                            watch?.Invoke(upgrader);
                        else
                        {
                            // Any other form is taken as a message box: its text is recorded, then
                            // it is closed as a user would.
                            messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
                timer.Dispose();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Bounds a hung upgrader so the test fails instead of hanging.
            Assert.True(ui.Join(30000), "the upgrader did not end");
        }

        static IEnumerable<Form> ApplicationOpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        [Fact]
        public void NoHeadsetSaysSoAndCloses()
        {
            Run();
            Assert.Equal(new[] { "No Device. Try later." }, messages);
            Assert.Equal("close", File.ReadAllText(status).Trim());
        }

        [Fact]
        public void ShowsTheHeadsetFound()
        {
            Device("bt500d", BT500D);
            string shown = null, vidpid = null, state = null;
            Run(form =>
            {
                shown = Field<TextBox>(form, "lbDeviceName").Text;
                vidpid = Field<TextBox>(form, "lbVIDPID").Text;
                state = File.ReadAllText(status).Trim();
                Assert.NotNull(Field<PictureBox>(form, "pbDeviceModel").Image);
                form.Close();
            });
            Assert.Equal("BT-500D (0102)", shown);
            Assert.Equal("VID : 2EA1,   PID : 0423", vidpid);
            Assert.Equal("start", state);
        }

        [Fact]
        public void FirstMatchingPairWins()
        {
            Device("a", BT500D.Replace("0423", "0425"));
            Device("b", BT500D.Replace("0423", "0422").Replace("BT-500D", "BT-700Q"));
            string vidpid = null;
            Run(form => { vidpid = Field<TextBox>(form, "lbVIDPID").Text; form.Close(); });
            Assert.Equal("VID : 2EA1,   PID : 0422", vidpid);
        }

        [Fact]
        public void FlashesTheImageNamedByTheArgument()
        {
            string device = Device("bt500d", BT500D);
            byte[] firmware = new byte[40000];
            new Random(1).NextBytes(firmware);
            File.WriteAllBytes(image, firmware);
            List<int> bar = new List<int>();
            Run(form => bar.Add(Field<ProgressBar>(form, "progressBar1").Value));

            Assert.Equal(new[] { "Upgrade is Successful." }, messages);
            Assert.Equal(firmware, File.ReadAllBytes(device + ".bin"));
            // 40000 bytes go in 10 steps of 4000 bytes, 200 ms apart, about 2 s in all. Polling
            // every 100 ms must see a value between 0 and 100.
            Assert.Contains(bar, v => v > 0 && v < 100);
            Assert.Equal("close", File.ReadAllText(status).Trim());
        }

        [Fact]
        public void ConnectFailureEndsTheUpgrade()
        {
            Device("bt500d", BT500D + "DfuInterface=0\n");
            File.WriteAllBytes(image, new byte[100]);
            Run();
            Assert.Equal(new[] { "Update is failure. Try later." }, messages);
        }

        [Fact]
        public void MissingImageFailsTheUpgrade()
        {
            Device("bt500d", BT500D);
            Run();
            Assert.Equal(new[] { "Update is failure. Try later." }, messages);
            Assert.Equal("close", File.ReadAllText(status).Trim());
        }

        [Fact]
        public void StraightFromZeroToHundredAsksForAPowerCycle()
        {
            Device("bt500d", BT500D);
            // An empty image sets progress straight to 100, with no step in between.
            File.WriteAllBytes(image, new byte[0]);
            Run();
            Assert.Equal(new[] { "Please try again after headset power off and on." }, messages);
        }

        [Fact]
        public void RemovingTheHeadsetDuringTheUpgradeFailsIt()
        {
            string device = Device("bt500d", BT500D);
            File.WriteAllBytes(image, new byte[40000]);
            Run(form =>
            {
                // Deleting the device file after the first progress makes the copy thread stop
                // with ERROR_DEVICE_LOST at its next step.
                if (Field<ProgressBar>(form, "progressBar1").Value > 0 && File.Exists(device))
                    File.Delete(device);
            });
            Assert.Equal(new[] { "Update is failure. Try later." }, messages);
            Assert.Equal("close", File.ReadAllText(status).Trim());
        }

        [Fact]
        public void RemovalWithTheBarAt95DoesNotFailTheUpgrade()
        {
            Device("bt500d", BT500D);
            bool sent = false;
            Run(form =>
            {
                // Closes on the tick after the removal was handled, so any message box it raised
                // would already be open.
                if (sent)
                {
                    form.Close();
                    return;
                }
                typeof(Form1).GetField("isUpgrading", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
                Field<ProgressBar>(form, "progressBar1").Value = 95;
                // WM_DEVICECHANGE with DBT_DEVICEREMOVECOMPLETE, sent straight to WndProc while
                // the bar shows 95.
                Message removal = Message.Create(form.Handle, 0x219, (IntPtr)0x8004, IntPtr.Zero);
                typeof(Form1).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { removal });
                sent = true;
            });
            Assert.Empty(messages);
        }

        [Fact]
        public void ClosingResetsAndDisconnects()
        {
            string device = Device("bt500d", BT500D);
            File.WriteAllBytes(image, new byte[40000]);
            Run(form =>
            {
                // Closes as soon as the upgrade starts, before the copy can finish.
                if (Field<bool>(form, "isUpgrading"))
                    form.Close();
            });
            Assert.Empty(messages);
            string[] log = File.ReadAllLines(device + ".log");
            // Reset must come before disconnect, and both must be the last calls recorded.
            Assert.Equal(new[] { "dfu reset", "dfu disconnect" }, new[] { log[log.Length - 2], log[log.Length - 1] });
        }
    }
}
