using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CYRITO;
using DrasaVo.Common;

namespace LorvaTec.Tests
{
    /// <summary>
    /// Runs the DND app as Program starts it, on device files of the HID stand-in, with a gateway
    /// (003's IPC server) in an app domain of its own.
    /// </summary>
    public sealed class DndApp : IDisposable
    {
        public const string Dongle = "VID=33CB\nPID=0B02\nUsagePage=FF00\nVersion=0100\nSerial=D1\nProduct=DND Dongle\n";
        public const string Disc = "VID=33CB\nPID=0B01\nUsagePage=FF00\nVersion=0100\nSerial=D2\nProduct=DND Disc\n";

        public readonly string Devices = Path.Combine(Path.GetTempPath(), "dnd-" + Guid.NewGuid().ToString("N"));
        AppDomain gateway;
        Thread ui;
        volatile FormMain form;

        public DndApp(string mode = "0", string defaultColor = "OrangeLedOn", string graphUrl = "http://127.0.0.1:1")
        {
            Directory.CreateDirectory(Devices);
            // This is process-wide, so every DndApp in the process shares it and the tests do not
            // run in parallel.
            Environment.SetEnvironmentVariable("VELTELOR_HID_DEVICES", Devices);
            DndRegisterMgr.AddRegistryKey("DndMode", mode);
            DndRegisterMgr.AddRegistryKey("DefaultColor", defaultColor);
            DndRegisterMgr.AddRegistryKey("DndNeedSetCheck", "0");
            PointGraphAt(graphUrl);
        }

        /// <summary>Sets the app's Graph and sign-in addresses to a server on this machine.</summary>
        public static void PointGraphAt(string server)
        {
            // Saves to the app's own .config file on disk. Each key must already be there, or this
            // ends in NullReferenceException.
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(FormMain).Assembly.Location);
            config.AppSettings.Settings["GraphUrl"].Value = server + "/v1.0";
            config.AppSettings.Settings["LoginUrl"].Value = server + "/login";
            config.Save();
        }

        public string Device(string name, string content)
        {
            string path = Path.Combine(Devices, name + ".hid");
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>OrangeLedOn, which the app sends at start and again after each rescan's 5 s timer.</summary>
        public const int DefaultColour = 39;

        /// <summary>The command bytes the device got, in order.</summary>
        public int[] Writes(string name)
        {
            // Each write is logged as "write 0 N", and Substring(8) drops that prefix, so "write 0
            // 35" gives 35. No log yet means no writes.
            string log = Path.Combine(Devices, name + ".hid.log");
            return File.Exists(log)
                ? File.ReadAllLines(log).Where(l => l.StartsWith("write 0 ")).Select(l => int.Parse(l.Substring(8))).ToArray()
                : new int[0];
        }

        public void StartGateway()
        {
            gateway = AppDomain.CreateDomain("gateway", null, AppDomain.CurrentDomain.SetupInformation);
            gateway.DoCallBack(RemoteObject.CreateServer);
        }

        static void PutMessage()
        {
            // Runs in the gateway domain. The command goes over as domain data because the
            // callback takes no arguments.
            new RemoteObject().MsgFromGateway = (string)AppDomain.CurrentDomain.GetData("cmd");
        }

        static void ReadValues()
        {
            AppDomain.CurrentDomain.SetData("str", new RemoteObject().Str);
            AppDomain.CurrentDomain.SetData("msg", new RemoteObject().MsgFromGateway);
        }

        string Gateway(string name)
        {
            gateway.DoCallBack(ReadValues);
            return (string)gateway.GetData(name);
        }

        /// <summary>What the gateway's DNDCommand does; returns once the app has taken it.</summary>
        public void Send(string command)
        {
            gateway.SetData("cmd", command);
            gateway.DoCallBack(PutMessage);
            // The app empties MsgFromGateway once it takes a command, so the next Send cannot
            // overwrite one not yet taken.
            if (!Until(() => Gateway("msg") == ""))
                throw new TimeoutException("the DND app did not take " + command);
        }

        public string GatewayStr()
        {
            return Gateway("str");
        }

        public void Start(params string[] args)
        {
            ui = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                // Polls from this thread's message loop for the form. InvokeRequired false means
                // the form belongs to this thread, and the first form found is kept.
                timer.Tick += (s, e) => form = form ?? Application.OpenForms.OfType<FormMain>().FirstOrDefault(f => !f.InvokeRequired);
                timer.Start();
                typeof(FormMain).Assembly.EntryPoint.Invoke(null, new object[] { args });
                timer.Dispose();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public bool Ended(int milliseconds = 15000)
        {
            return ui.Join(milliseconds);
        }

        /// <summary>Runs action on the app's UI thread once its window is up.</summary>
        public T OnUi<T>(Func<FormMain, T> action)
        {
            if (!Until(() => form != null && form.IsHandleCreated, 10000))
                throw new TimeoutException("the DND app did not show its window");
            return (T)form.Invoke(new Func<T>(() => action(form)));
        }

        public static T Field<T>(object owner, string name)
        {
            // Finds only non-public instance fields visible on the runtime type, not private
            // fields of base types. A wrong name ends in NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            // Exceptions thrown by the method arrive wrapped in TargetInvocationException.
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is checked before any wait, then every 100 ms until the deadline.
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose()
        {
            // BeginInvoke keeps Dispose from blocking on the UI thread, and the Join below waits
            // for the app to end.
            if (ui != null && ui.IsAlive && form != null)
                form.BeginInvoke(new Action(() => form.Close()));
            ui?.Join(10000);
            if (gateway != null)
                AppDomain.Unload(gateway);
            Directory.Delete(Devices, true);
            // Leaves the registry as the app's first start writes it.
            DndRegisterMgr.AddRegistryKey("DndMode", "0");
            DndRegisterMgr.AddRegistryKey("DefaultColor", "GreenLedOn");
        }
    }
}
