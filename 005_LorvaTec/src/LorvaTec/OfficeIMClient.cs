using System;
using System.Timers;
using Microsoft.Office.Uc;
using Microsoft.VisualBasic;
using static LorvaTec.FormMain;

namespace LorvaTec
{
    /// <summary>
    /// The local Teams client's presence through its Office integration object (UCOISDK), polled
    /// while Teams is running. When the client cannot be reached the activity is "Unknown".
    /// </summary>
    public class OfficeIMClient
    {
        /// <summary>The ProgID under which the Teams client registers its Office integration.</summary>
        public const string OfficeIntegrationProgId = "TeamsOfficeIntegration.UCOfficeIntegration";
        private const string OfficeIntegrationVersion = "15.0.0.0";

        public delegate void PresenceEventHandler(object sender, string activity);
        public event PresenceEventHandler PresenceEvent;
        public delegate void WriteLogEventHandler(object sender, string msg);
        public event WriteLogEventHandler WriteLogEvent;

        public bool isRunning { get; private set; }
        public string currentActivity = "";
        public string userInfo = "";

        private MsTeamsState msTeamsState;
        private readonly Timer pollTimer = new Timer(1000) { AutoReset = false };
        private object client;

        public OfficeIMClient()
        {
            pollTimer.Elapsed += (s, e) =>
            {
                Poll();
                if (isRunning)
                    pollTimer.Start();
            };
        }

        public void setCurrentMsTeamsState(MsTeamsState state)
        {
            msTeamsState = state;
        }

        public void Start()
        {
            isRunning = true;
            pollTimer.Start();
        }

        public void Stop()
        {
            isRunning = false;
            pollTimer.Stop();
        }

        private void WriteLog(string log)
        {
            WriteLogEvent?.Invoke(this, $"Office IM :: {log}");
        }

        private void Poll()
        {
            if (msTeamsState != MsTeamsState.Running)
                return;

            string activity;
            try
            {
                if (client == null)
                {
                    // IUCOfficeIntegration is called late bound: its IDispatch on Windows; where no
                    // COM runs, CreateObject finds a class by its ProgId instead, and only a late
                    // call reaches that.
                    dynamic officeIntegration = Interaction.CreateObject(OfficeIntegrationProgId);
                    client = officeIntegration.GetInterface(OfficeIntegrationVersion, OIInterface.oiInterfaceILyncClient);
                }
                dynamic lyncClient = client;
                if ((int)lyncClient.State != (int)ClientState.ucClientStateSignedIn)
                {
                    activity = "Unknown";
                }
                else
                {
                    dynamic contact = lyncClient.Self.Contact;
                    activity = (string)contact.GetContactInformation(ContactInformationType.ucPresenceActivityId);
                    userInfo = (string)contact.GetContactInformation(ContactInformationType.ucPresencePrimaryEmailAddress);
                }
            }
            catch (Exception ex)
            {
                WriteLog("Teams client not reachable: " + ex.Message);
                client = null;
                activity = "Unknown";
            }

            if (activity != currentActivity)
            {
                currentActivity = activity;
                WriteLog("Presence " + activity);
                PresenceEvent?.Invoke(this, activity);
            }
        }
    }
}
