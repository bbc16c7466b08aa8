using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrasaVo.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorvaTec.Tests
{
    /// <summary>
    /// These tests share the environment variable, registry values and the app's .config file,
    /// hence no parallel runs.
    /// </summary>
    public class FormMainTests
    {
        [Fact]
        public void ManualModeSendsTheDefaultColourAtStart()
        {
            using (DndApp app = new DndApp(defaultColor: "RedLedOn"))
            {
                app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start();
                Assert.True(DndApp.Until(() => app.Writes("dongle").Length > 0));
                // In manual mode the first byte is the registry's default colour, and RedLedOn is
                // 35.
                Assert.Equal(35, app.Writes("dongle")[0]);
            }
        }

        [Fact]
        public void NoDndDeviceEndsTheProgram()
        {
            using (DndApp app = new DndApp())
            {
                // The same dongle file with only the PID changed, which the app does not take as a
                // DND device.
                app.Device("headset", DndApp.Dongle.Replace("PID=0B02", "PID=0423"));
                app.StartGateway();
                app.Start();
                Assert.True(app.Ended());
            }
        }

        [Fact]
        public void NoGatewayEndsTheProgram()
        {
            using (DndApp app = new DndApp())
            {
                app.Device("dongle", DndApp.Dongle);
                app.Start();
                Assert.True(app.Ended());
            }
        }

        [Fact]
        public void GatewayCommandsBecomeDeviceBytesAndUnknownOnesNothing()
        {
            using (DndApp app = new DndApp())
            {
                app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start();
                Assert.True(DndApp.Until(() => app.Writes("dongle").Length == 1));
                Assert.Equal(DndApp.DefaultColour, app.Writes("dongle")[0]);
                // Five commands give four bytes: 35, 87, 64 and 131 in turn, and "Nonsense" sends
                // none. Bytes equal to the default colour are dropped because the rescan timer
                // resends it.
                foreach (string command in new[] { "RedLedOn", "Bright_Low", "Nonsense", "Pairing_Start", "Default_Setting" })
                    app.Send(command);
                Assert.Equal(new[] { 35, 87, 64, 131 }, app.Writes("dongle").Where(b => b != DndApp.DefaultColour));
            }
        }

        [Fact]
        public void DongleIsPreferredOverADisc()
        {
            using (DndApp app = new DndApp())
            {
                // The dongle's file sorts between two discs, so taking the first or the last file
                // found would pick a disc.
                app.Device("a_disc", DndApp.Disc);
                app.Device("b_dongle", DndApp.Dongle);
                app.Device("c_disc", DndApp.Disc);
                app.StartGateway();
                app.Start();
                app.Send("BlueLedOn");
                Assert.Equal(new[] { DndApp.DefaultColour, 42 }, app.Writes("b_dongle"));
                Assert.Empty(app.Writes("a_disc").Concat(app.Writes("c_disc")));
            }
        }

        [Fact]
        public void DeviceChangesKeepAHeldDongleAndReleaseAGoneOne()
        {
            using (DndApp app = new DndApp())
            {
                string dongle = app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start();
                app.Send("RedLedOn");
                app.Device("disc", DndApp.Disc);
                System.Threading.Thread.Sleep(1000);
                app.Send("BlueLedOn");
                File.Delete(dongle);
                System.Threading.Thread.Sleep(1000);
                app.Send("PinkLedOn");
                // The disc added while the dongle was held gets nothing until the dongle is gone.
                // After that, PinkLedOn (40) goes to the disc.
                Assert.Equal(new[] { 35, 42 }, app.Writes("dongle").Where(b => b != DndApp.DefaultColour));
                Assert.Equal(new[] { 40 }, app.Writes("disc").Where(b => b != DndApp.DefaultColour));
            }
        }

        [Fact]
        public void SettingOptionSwitchesToTheModeInTheRegistry()
        {
            using (DndApp app = new DndApp())
            {
                app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start();
                app.Send("Setting_OPT_0");
                // The registry is changed between the two commands, and the mode taken is the
                // registry's, 1.
                DndRegisterMgr.AddRegistryKey("DndMode", "1");
                app.Send("Setting_OPT_1");
                // Teams mode with no Teams process turns the LED off on each IPC tick.
                Assert.True(DndApp.Until(() => app.Writes("dongle").Contains(37)));
                Assert.Equal(1, app.OnUi(form => DndApp.Field<int>(form, "mCurrentMode")));
            }
        }

        [Fact]
        public void LogoutClearsTheUserAndTellsTheGateway()
        {
            using (DndApp app = new DndApp())
            {
                app.Device("dongle", DndApp.Dongle);
                DndRegisterMgr.AddRegistryKey("UserInfoKey", "someone@example.com");
                app.StartGateway();
                app.Start();
                Assert.True(DndApp.Until(() => DndApp.Field<object>(app.OnUi(f => f), "msGraphAPI") != null));
                app.Send("logout_teams_account");
                Assert.Equal("", DndRegisterMgr.ReadRegistryKey("UserInfoKey"));
                Assert.Equal("userinfo_changed", app.GatewayStr());
            }
        }

        [Fact]
        public void PresenceSetsTheLedByCallState()
        {
            using (DndApp app = new DndApp(mode: "1"))
            {
                app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start();
                Assert.True(DndApp.Until(() => DndApp.Field<object>(app.OnUi(f => f), "msTeamsService") != null));
                string[] steps = app.OnUi(form =>
                {
                    // Set directly so each step starts with Teams running and no local client.
                    DndApp.SetField(form, "msTeamsState", FormMain.MsTeamsState.Running);
                    DndApp.SetField(form, "officeIMClient", null);
                    MsTeamsService service = DndApp.Field<MsTeamsService>(form, "msTeamsService");
                    return new[]
                    {
                        // handler, call state before, activity
                        "DLL_PresenceEvent Idle Busy", "SERVER_PresenceEvent Idle Available", "SERVER_PresenceEvent Idle InACall",
                        "SERVER_PresenceEvent Active InAMeeting", "DLL_PresenceEvent Active Away", "DLL_PresenceEvent Incoming on-the-phone",
                        "SERVER_PresenceEvent Incoming Offline",
                    }.Select(step =>
                    {
                        string[] parts = step.Split(' ');
                        // Each step sets the call state before its handler runs.
                        service.gCallState = (int)Enum.Parse(typeof(FormMain.CallState), parts[1]);
                        int before = app.Writes("dongle").Length;
                        DndApp.Call(form, parts[0], form, parts[2]);
                        int[] sent = app.Writes("dongle").Skip(before).ToArray();
                        // Bytes 37 and the default colour are dropped, and the state after the
                        // handler is reported.
                        return (FormMain.CallState)service.gCallState + ":" + string.Join(",", sent.Where(b => b != 37 && b != DndApp.DefaultColour));
                    }).ToArray();
                });
                // Busy while Idle sends 35, Available sends 34, and Away while Active returns to
                // Idle with 41. InACall and on-the-phone only move the state to Active. InAMeeting
                // and Offline send nothing and keep the state.
                Assert.Equal(new[] { "Idle:35", "Idle:34", "Active:", "Active:", "Idle:41", "Active:", "Incoming:" }, steps);

                // Graph's Unknown leaves a running local client alone; once the local client is
                // gone, a call that ends takes the LED back to Graph's presence.
                OfficeIMClient local = new OfficeIMClient();
                local.Start();
                string after = app.OnUi(form =>
                {
                    DndApp.SetField(form, "officeIMClient", local);
                    DndApp.Call(form, "SERVER_PresenceEvent", form, "Unknown");
                    // The local client must still be set and running after Graph's Unknown.
                    bool kept = DndApp.Field<OfficeIMClient>(form, "officeIMClient") == local && local.isRunning;
                    local.Stop();
                    DndApp.SetField(form, "officeIMClient", null);
                    DndApp.Field<MsGraphApiTest.MsGraphAPI>(form, "msGraphAPI").currentActivity = "Busy";
                    int before = app.Writes("dongle").Length;
                    // With Graph's activity Busy, the call ending sends 35, Busy's byte from the
                    // steps above, and no other byte is written.
                    DndApp.Call(form, "MsTeamsService_CallStateChanged", form, FormMain.CallState.Idle);
                    return kept + ":" + string.Join(",", app.Writes("dongle").Skip(before));
                });
                Assert.Equal("True:35", after);
            }
        }

        [Fact]
        public void DebugWindowLogsUntilStoppedAndExits()
        {
            using (DndApp app = new DndApp())
            {
                app.Device("dongle", DndApp.Dongle);
                app.StartGateway();
                app.Start("debug");
                Assert.True(DndApp.Until(() => app.OnUi(form => DndApp.Field<RichTextBox>(form, "richTextBox1").Text.Contains("DND Device Initialized: Dongle"))));
                // Checking checkBox4 stops the logging: the log length stays the same across a
                // command that Send waits for.
                app.OnUi(form => DndApp.Field<CheckBox>(form, "checkBox4").Checked = true);
                int logged = app.OnUi(form => DndApp.Field<RichTextBox>(form, "richTextBox1").Text.Length);
                app.Send("RedLedOn");
                Assert.Equal(logged, app.OnUi(form => DndApp.Field<RichTextBox>(form, "richTextBox1").Text.Length));
                app.OnUi(form => { DndApp.Field<Button>(form, "btnExit").PerformClick(); return 0; });
                Assert.True(app.Ended());
            }
        }
    }
}
