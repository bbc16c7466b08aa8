using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LorvaTec.Common;
using MsGraphApiTest;
using Xunit;

namespace LorvaTec.Tests
{
    public class TeamsModeTests
    {
        static Bitmap Template(byte[] png)
        {
            return new Bitmap(new MemoryStream(png));
        }

        [Fact]
        public void FindTemplateFindsItWhereItIsAndRefusesAScoreAtTheThreshold()
        {
            Bitmap template = Template(Properties.Resources.incoming_150);
            Bitmap canvas = new Bitmap(160, 100);
            using (Graphics graphics = Graphics.FromImage(canvas))
            {
                graphics.Clear(Color.White);
                // A different picture is drawn elsewhere, so the match must pick the template's
                // own spot over it.
                graphics.DrawImageUnscaled(Template(Properties.Resources.chat_125), 100, 50);
                graphics.DrawImageUnscaled(template, 30, 20);
            }
            Assert.Equal(new Point(30, 20), EmguCVUtil.FindTemplate(canvas, template));
            // A perfect match must still be refused at 1.0, so a score has to exceed the
            // threshold, not merely reach it.
            Assert.Null(EmguCVUtil.FindTemplate(canvas, template, 1.0));
            Assert.Null(EmguCVUtil.FindTemplate(canvas, Template(Properties.Resources.hcphone_01)));
        }

        /// <summary>
        /// A window titled as the Teams client's, showing one picture at a time; wider than 1000,
        /// which only a window that tall keeps from being searched.
        /// </summary>
        class TeamsWindow : Form
        {
            public volatile Image Shown;

            public TeamsWindow()
            {
                Text = "Microsoft Teams";
                // Without Manual, the given Location would be ignored.
                StartPosition = FormStartPosition.Manual;
                Location = new Point(100, 500);
                ClientSize = new Size(1010, 60);
                BackColor = Color.White;
            }

            public void Show(Image image)
            {
                Invoke(new Action(() => { Shown = image; Refresh(); }));
                // Refresh paints at once, but the pause gives the picture time to reach the screen
                // before the next state check looks for it.
                Thread.Sleep(300);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                if (Shown != null)
                    e.Graphics.DrawImageUnscaled(Shown, 40, 12);
            }
        }

        [Fact]
        public void CallStatesFollowTheIncomingCallWindow()
        {
            TeamsWindow window = null;
            Thread ui = new Thread(() => { window = new TeamsWindow(); Application.Run(window); });
            // Windows Forms needs a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(DndApp.Until(() => window != null && window.IsHandleCreated && window.Visible));
            try
            {
                MsTeamsService service = new MsTeamsService();
                service.setCurrentMsTeamsState(FormMain.MsTeamsState.Running);
                List<FormMain.CallState> changes = new List<FormMain.CallState>();
                service.CallStateChanged += (sender, state) => changes.Add(state);
                Action tick = () => DndApp.Call(service, "OnStateCheck", null, null);

                window.Show(Template(Properties.Resources.incoming_150));
                tick();
                Assert.Equal(new[] { FormMain.CallState.Incoming }, changes.ToArray());
                window.Show(null);
                // One check without the picture must not end the call; the state stays Incoming.
                tick();
                Assert.Equal(FormMain.CallState.Incoming, service.CallState);
                tick();
                tick();
                window.Show(Template(Properties.Resources.chat_125));
                tick();
                Assert.Equal(new[] { FormMain.CallState.Incoming, FormMain.CallState.Ended, FormMain.CallState.Idle }, changes.ToArray());
            }
            finally
            {
                // Close must run on the window's thread; it ends Application.Run so Join returns.
                window.Invoke(new Action(window.Close));
                ui.Join();
            }
        }

        [Fact]
        public void GraphRaisesPresenceOncePerChange()
        {
            string state = Path.Combine(Path.GetTempPath(), "teams-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(state);
            Environment.SetEnvironmentVariable("TEAMS_STATE_DIR", state);
            File.WriteAllText(Path.Combine(state, "activity"), "Busy");
            File.WriteAllText(Path.Combine(state, "email"), "anna@example.com");
            // Port 0 lets the system pick a free port, and the listener is stopped so the server
            // can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // A background thread keeps the server from holding the test process open.
            new Thread(() => System.Reflection.Assembly.Load("GraphServer").EntryPoint.Invoke(null, new object[] { new[] { port.ToString() } })) { IsBackground = true }.Start();
            // The server only counts as up once it accepts a connection.
            Assert.True(DndApp.Until(() =>
            {
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            }));
            DndApp.PointGraphAt("http://127.0.0.1:" + port);

            using (MsGraphAPI graph = new MsGraphAPI())
            {
                List<string> presence = new List<string>(), users = new List<string>();
                graph.PresenceEvent += (sender, activity) => presence.Add(activity);
                graph.UserInfoChanged += (sender, user) => users.Add(user);
                graph.setCurrentMsTeamsState(FormMain.MsTeamsState.Running);
                graph.Start();
                Assert.True(DndApp.Until(() => presence.Count == 1, 15000));
                File.WriteAllText(Path.Combine(state, "activity"), "Away");
                Assert.True(DndApp.Until(() => presence.Count == 2, 15000));
                // This waits past further polls with the activity unchanged, so a repeated event
                // would show up as a third entry.
                Thread.Sleep(4500);
                graph.RequestLogOut();
                Assert.Equal(new[] { "Busy", "Away" }, presence);
                // Logging out reports the user once more, now cleared.
                Assert.Equal(new[] { "anna@example.com", "" }, users);
            }
            Directory.Delete(state, true);
        }
    }
}
