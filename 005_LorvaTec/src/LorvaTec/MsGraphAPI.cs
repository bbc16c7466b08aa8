using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json.Linq;
using static LorvaTec.FormMain;

namespace MsGraphApiTest
{
    /// <summary>
    /// Teams presence from Microsoft Graph. Signs in by the device-code flow (the sign-in message
    /// goes to the log), then polls /me/presence and /me while Teams is running. The Graph and
    /// sign-in addresses and the client id are settings in the program's App.config.
    /// </summary>
    public class MsGraphAPI : IDisposable
    {
        private const string Scopes = "User.Read Presence.Read offline_access";

        public delegate void PresenceEventHandler(object sender, string activity);
        public event PresenceEventHandler PresenceEvent;
        public delegate void WriteMsgLogEventHandler(object sender, string msg);
        public event WriteMsgLogEventHandler WriteMsgLog;
        public delegate void UserInfoChangedEventHandler(object sender, string userinfo);
        public event UserInfoChangedEventHandler UserInfoChanged;

        public string currentActivity = "";
        public string userinfo = "";

        private readonly HttpClient http = new HttpClient();
        /// <summary>
        /// No auto-reset: the handler restarts the timer only after Poll has finished, so polls
        /// never overlap and 2 s pass between them.
        /// </summary>
        private readonly Timer pollTimer = new Timer(2000) { AutoReset = false };
        private readonly string graphUrl, loginUrl, clientId;
        private MsTeamsState msTeamsState;
        private bool isCheckedDisplayLog, isStarted;
        private string accessToken;

        public MsGraphAPI()
        {
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(MsGraphAPI).Assembly.Location).AppSettings.Settings;
            // A missing setting leaves null. The sign-in URL then becomes relative, HttpClient
            // throws, and Start logs the failure.
            graphUrl = settings["GraphUrl"]?.Value;
            loginUrl = settings["LoginUrl"]?.Value;
            clientId = settings["ClientId"]?.Value;
            // Elapsed runs on a pool thread, so every event of this class is raised there, and UI
            // handlers must marshal. Poll catches its own request errors.
            pollTimer.Elapsed += async (s, e) =>
            {
                await Poll();
                if (isStarted)
                    pollTimer.Start();
            };
        }

        public void setCheckedDisplayLog(bool isChecked)
        {
            isCheckedDisplayLog = isChecked;
        }

        public void setCurrentMsTeamsState(MsTeamsState state)
        {
            msTeamsState = state;
        }

        private void WriteLog(string log)
        {
            if (isCheckedDisplayLog)
            {
                WriteMsgLog?.Invoke(this, $"MS Graph :: {log}");
            }
        }

        /// <summary>
        /// Signs in unless a token is held, then polls until RequestLogOut.
        /// </summary>
        public void Start()
        {
            if (isStarted)
                return;
            isStarted = true;
            Task.Run(async () =>
            {
                try
                {
                    if (accessToken == null)
                        accessToken = await SignIn();
                    pollTimer.Start();
                }
                catch (Exception ex)
                {
                    WriteLog("Sign-in failed: " + ex.Message);
                    // Cleared so that Start can try again.
                    isStarted = false;
                }
            });
        }

        private async Task<JObject> Post(string url, Dictionary<string, string> form)
        {
            using (HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(form)))
            {
                // The status is not checked because the token endpoint answers
                // authorization_pending with an error status and a JSON body.
                return JObject.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        private async Task<string> SignIn()
        {
            JObject code = await Post(loginUrl + "/devicecode", new Dictionary<string, string> { ["client_id"] = clientId, ["scope"] = Scopes });
            WriteLog((string)code["message"]);
            // If the server leaves them out, the defaults are a 5 s poll interval and a code that
            // expires after 900 s.
            int interval = (int?)code["interval"] ?? 5;
            DateTime expires = DateTime.Now.AddSeconds((int?)code["expires_in"] ?? 900);
            // RequestLogOut and Dispose clear isStarted and so end the wait.
            while (DateTime.Now < expires && isStarted)
            {
                JObject token = await Post(loginUrl + "/token", new Dictionary<string, string>
                {
                    ["grant_type"] = "urn:ietf:params:oauth:grant-type:device_code",
                    ["client_id"] = clientId,
                    ["device_code"] = (string)code["device_code"]
                });
                if (token["access_token"] != null)
                {
                    WriteLog("Signed in");
                    return (string)token["access_token"];
                }
                // Any error other than authorization_pending ends sign-in.
                if ((string)token["error"] != "authorization_pending")
                    throw new InvalidOperationException((string)token["error_description"] ?? (string)token["error"]);
                await Task.Delay(interval * 1000);
            }
            throw new TimeoutException("The device code expired before sign-in");
        }

        private async Task<JObject> Get(string path)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, graphUrl + path))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                using (HttpResponseMessage response = await http.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return JObject.Parse(await response.Content.ReadAsStringAsync());
                }
            }
        }

        private async Task Poll()
        {
            // The timer keeps running while Teams is not running. Only the requests are skipped.
            if (msTeamsState != MsTeamsState.Running || accessToken == null)
                return;
            try
            {
                JObject me = await Get("/me");
                // Prefers mail over userPrincipalName. If both are missing the user is empty.
                string user = (string)me["mail"] ?? (string)me["userPrincipalName"] ?? "";
                // The token is checked again because RequestLogOut may clear it while a request is
                // awaited. A late answer must not bring the user back.
                if (user != userinfo && accessToken != null)
                {
                    userinfo = user;
                    UserInfoChanged?.Invoke(this, userinfo);
                }

                // Get throws on a failure status, for example 401 once the token is no longer
                // accepted. Nothing changes until the next poll.
                string activity = (string)(await Get("/me/presence"))["activity"];
                if (activity != currentActivity && accessToken != null)
                {
                    currentActivity = activity;
                    WriteLog("Presence " + activity);
                    PresenceEvent?.Invoke(this, activity);
                }
            }
            catch (Exception ex)
            {
                WriteLog("Presence request failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forgets the token and the user; nothing is polled until Start.
        /// </summary>
        public void RequestLogOut()
        {
            isStarted = false;
            pollTimer.Stop();
            accessToken = null;
            currentActivity = "";
            userinfo = "";
            WriteLog("Logged out");
            UserInfoChanged?.Invoke(this, "");
        }

        public void Dispose()
        {
            isStarted = false;
            pollTimer.Dispose();
            http.Dispose();
        }
    }
}
