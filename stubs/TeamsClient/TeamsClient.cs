// Stand-in for the Teams desktop client (a host program): a process named ms-teams with a window
// titled "Microsoft Teams" that shows the incoming-call picture while a call rings, and the Office
// integration class that the DND app's OfficeIMClient creates by its ProgID. Its state is a folder
// of small text files, named by the environment variable TEAMS_STATE_DIR, which a tester edits:
// signedin (true or false), activity (Available, Busy, InACall ...), email, ringing (true or false).
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TeamsClient
{
    public static class TeamsState
    {
        public static string Read(string name, string fallback)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("TEAMS_STATE_DIR") ?? "", name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : fallback;
        }
    }

    /// <summary>
    /// The Office integration object; its callers reach it late bound, so the Microsoft.Office.Uc
    /// enums arrive and leave as their numbers.
    /// </summary>
    [ComVisible(true)]
    [ProgId("TeamsOfficeIntegration.UCOfficeIntegration")]
    public class OfficeIntegration
    {
        private const int oiInterfaceILyncClient = 1;

        public string GetAuthenticationInfo(string _version)
        {
            return "<authenticationinfo />";
        }

        public object GetInterface(string _version, object _interface)
        {
            if (Convert.ToInt32(_interface) != oiInterfaceILyncClient)
                throw new NotSupportedException("interface " + _interface);
            return new LyncClient();
        }
    }

    public class LyncClient
    {
        private const int ucClientStateSignedOut = 1, ucClientStateSignedIn = 3;

        public int State
        {
            get { return TeamsState.Read("signedin", "true") == "true" ? ucClientStateSignedIn : ucClientStateSignedOut; }
        }

        public Self Self { get; } = new Self();
    }

    public class Self
    {
        public Contact Contact { get; } = new Contact();
    }

    public class Contact
    {
        private const int ucPresenceActivityId = 1, ucPresencePrimaryEmailAddress = 12;

        public object GetContactInformation(object type)
        {
            if (Convert.ToInt32(type) == ucPresenceActivityId)
                return TeamsState.Read("activity", "Available");
            if (Convert.ToInt32(type) == ucPresencePrimaryEmailAddress)
                return TeamsState.Read("email", "");
            throw new NotSupportedException("contact information " + type);
        }
    }

    public class TeamsWindow : Form
    {
        private readonly Image incomingCall = Image.FromStream(typeof(TeamsWindow).Assembly.GetManifestResourceStream("incoming_150.png"));
        private readonly Timer poll = new Timer { Interval = 300 };
        private bool ringing;

        public TeamsWindow()
        {
            Text = "Microsoft Teams";
            ClientSize = new Size(220, 140);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(40, 40);
            BackColor = Color.White;
            poll.Tick += (s, e) =>
            {
                bool now = TeamsState.Read("ringing", "false") == "true";
                if (now != ringing)
                {
                    ringing = now;
                    Invalidate();
                }
            };
            poll.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ringing)
                e.Graphics.DrawImageUnscaled(incomingCall, 40, 40);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new TeamsWindow());
        }
    }
}
