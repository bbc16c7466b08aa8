using LorvaTec.Common;
using LorvaTec.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using static LorvaTec.FormMain;
using Microsoft.Win32;

namespace LorvaTec
{
    public class MsTeamsService : IDisposable
    {
        private bool _disposed = false;
        private readonly System.Timers.Timer _stateCheckTimer;
        private readonly List<IntPtr> _incomingCallWindows = new List<IntPtr>();
        private readonly List<IntPtr> _hookOffWindows = new List<IntPtr>();
        private readonly Queue<CallState> _callStateQueue = new Queue<CallState>(5);
        private CallState _previousCallState;
        private int _incomingCallWindowCount;
        private int _hookOffWindowCount;

        public CallState CallState { get; private set; }
        /// <summary>
        /// Integer view of CallState. Setting it raises no event; a change shows up on the next
        /// running tick if it differs from _previousCallState.
        /// </summary>
        public int gCallState { get => (int)CallState; set => CallState = (CallState)value; }
        public delegate void CallStateChangedEventHandler(object sender, CallState newState);
        public event CallStateChangedEventHandler CallStateChanged;

        public bool IsCheckedDisplayLog { get; set; }
        public delegate void WriteMsgLogEventHandler(object sender, string msg);
        public event WriteMsgLogEventHandler WriteMsgLog;

        private void WriteLog(string log)
        {
            if (IsCheckedDisplayLog)
            {
                WriteMsgLog?.Invoke(this, $"CV Processor :: {log}");
            }
        }


        public delegate void ScreenCaptureEventHandler(object sender, Bitmap bitmap);
        public event ScreenCaptureEventHandler ScreenCapture;


        public MsTeamsState MsTeamsState { get; set; }


        public void setCheckedDisplayLog(bool isChecked)
        {
            IsCheckedDisplayLog = isChecked;
        }

        public void setCurrentMsTeamsState(MsTeamsState state)
        {
            MsTeamsState = state;
        }

        public MsTeamsService()
        {
            // AutoReset with a thread-pool Elapsed: a tick slower than 2 s makes OnStateCheck skip
            // the next one. Event handlers run off the UI thread.
            _stateCheckTimer = new System.Timers.Timer(2000) { AutoReset = true };
            _stateCheckTimer.Elapsed += OnStateCheck;
        }

        ~MsTeamsService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The finalizer path leaves the timer alone, and disposing the timer also stops
                // further ticks.
                if (disposing)
                {
                    _stateCheckTimer?.Dispose();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Runs every 2 s on a thread-pool thread. Each tick captures and matches the client
        /// windows, then advances the call state one step.
        /// </summary>
        private void OnStateCheck(object source, ElapsedEventArgs e)
        {
            // A tick that comes while the previous one still runs is skipped.
            if (!Monitor.TryEnter(_callStateQueue))
            {
                return;
            }
            try
            {
                if (MsTeamsState != MsTeamsState.Running)
                {
                    // Resetting here raises no event and leaves _previousCallState unchanged, so any
                    // difference is reported on a later tick once the client is running again.
                    _callStateQueue.Clear();
                    CallState = CallState.Idle;
                    return;
                }
                // The queue records the state from before this tick's search. It feeds only the log.
                UpdateCallStateQueue();
                LogCallStateQueue();



                int result = SearchWindow();

                ProcessCallState(result);

                if (CallState != _previousCallState)
                {
                    OnCallStateChanged(CallState);
                    _previousCallState = CallState;
                }
            }
            finally
            {
                Monitor.Exit(_callStateQueue);
            }
        }

        private void UpdateCallStateQueue()
        {
            // Keeps at most six entries. The constructor capacity of 5 only sizes the initial
            // buffer.
            _callStateQueue.Enqueue(CallState);
            if (_callStateQueue.Count > 6)
            {
                _callStateQueue.Dequeue();
            }
        }

        private void LogCallStateQueue()
        {
            var queueContent = string.Join(",", _callStateQueue.Select(x => x.ToString()));
            WriteLog($"Call State Queue {queueContent} CallState {CallState} Previous {_previousCallState}");
        }

        private void ProcessCallState(int searchWindowResult)
        {
            switch (CallState)
            {
                case CallState.Idle:
                    ProcessIdleState(searchWindowResult);
                    break;
                case CallState.Incoming:
                    ProcessIncomingState(searchWindowResult);
                    break;
                // Ended lasts a single tick, so subscribers see Ended and then Idle.
                case CallState.Ended:
                    CallState = CallState.Idle;
                    break;
                // No transition leaves these states here; they change only through a setter or
                // when the client stops running.
                case CallState.Outgoing:
                case CallState.Active:
                    break;
            }
        }

        private void ProcessIdleState(int searchWindowResult)
        {
            WriteLog($"Call State Check NOW Idle searchWindowResult {searchWindowResult}");
            // Only 1 (incoming) leaves Idle. 3 (chat) and 0 keep it Idle.
            if (searchWindowResult == 1)
            {
                WriteLog("Going to Incoming call state");
                CallState = CallState.Incoming;
            }
        }

        private void ProcessIncomingState(int searchWindowResult)
        {
            WriteLog($"Call State Check NOW Incoming Call searchWindowResult {searchWindowResult}");
            // The miss counter is not reset by a match. Ended therefore follows the second miss
            // counted since the last reset, at least two ticks (about 4 s) after the first.
            if (searchWindowResult == 0)
            {
                _incomingCallWindowCount++;
                if (_incomingCallWindowCount > 1)
                {
                    _incomingCallWindowCount = 0;
                    // Drops the most recently added incoming call handle, if the list holds any.
                    if (_incomingCallWindows.Count > 0)
                    {
                        _incomingCallWindows.RemoveAt(_incomingCallWindows.Count - 1);
                        WriteLog("Incoming call window removed from list");
                    }
                    CallState = CallState.Ended;
                }
            }
        }

        private static Dictionary<string, string> GetReservedWordsDictionary()
        {
            return new Dictionary<string, string>()
                {
                    {"Activity", "Activity"},
                    {"Chat", "Chat"},
                    {"Calendar", "Calendar"},
                    {"Calls", "Calls"},
                    {"Settings", "Settings"},
                    {"Meet", "Meet"},
                    {"Community", "Community"},
                    {"활동", "활동"},
                    {"채팅", "채팅"},
                    {"일정", "일정"},
                    {"통화", "통화"},
                    {"설정", "설정"},
                    {"Activité", "Activité"},
                    {"Conversation", "Conversation"},
                    {"Calendrier", "Calendrier"},
                    {"Appels", "Appels"},
                    {"Paramètres", "Paramètres"},
                    {"Aktivität", "Aktivität"},
                    {"Kalender", "Kalender"},
                    {"Anrufe", "Anrufe"},
                    {"Einstellungen", "Einstellungen"},
                    {"Actividad", "Actividad"},
                    {"Calendario", "Calendario"},
                    {"Llamadas", "Llamadas"},
                    {"Configuración", "Configuración"}
                };
        }




        protected virtual void OnCallStateChanged(CallState newState)
        {
            CallStateChanged?.Invoke(this, newState);

        }

        protected virtual void OnScreenCapture(Bitmap bitmap)
        {
            ScreenCapture?.Invoke(this, bitmap);
        }

        public void StartService()
        {
            _stateCheckTimer.Start();
        }

        public void StopService()
        {
            _stateCheckTimer.Stop();
        }


        private int FindWindowByCV(Bitmap source)
        {
            Bitmap template;

            // Check each type of window: incoming, chat, and hcphone
            bool isMatch;
            // Order matters: the first template that matches at 0.9 or above decides the result.
            // hcphone_01 also counts as incoming.
            using (MemoryStream memoryStream = new MemoryStream(Resources.incoming_150))
            {
                template = new Bitmap(memoryStream);
            }
            isMatch = EmguCVUtil.FindTemplate(source, template, 0.9).HasValue;
            template.Dispose();
            if (isMatch) return 1;  // incoming window

            using (MemoryStream memoryStream = new MemoryStream(Resources.chat_125))
            {
                template = new Bitmap(memoryStream);
            }
            isMatch = EmguCVUtil.FindTemplate(source, template, 0.9).HasValue;
            template.Dispose();
            if (isMatch) return 2;  // chat window

            using (MemoryStream memoryStream = new MemoryStream(Resources.hcphone_01))
            {
                template = new Bitmap(memoryStream);
            }
            isMatch = EmguCVUtil.FindTemplate(source, template, 0.9).HasValue;
            template.Dispose();
            if (isMatch) return 1;  // incoming window (alternative check)

            return 0;  // no match found
        }



        private int SearchWindow()
        {
            // The first window that matches ends the scan. Dictionary order decides which window
            // is checked first.
            Dictionary<IntPtr, string> handleDictionary = WindowHandleHelper.GetOpenWindowHandleDictionary("Microsoft Teams");
            foreach (var handleItem in handleDictionary)
            {
                var windowHandle = handleItem.Key;
                var windowTitle = handleItem.Value;

                // Titles containing '|' are never captured. The loop always continues past them
                // whatever the reserved-word check finds.
                if (windowTitle.Contains("|"))
                {
                    var titleParts = windowTitle.Split('|');
                    var reservedWords = GetReservedWordsDictionary();
                    if (titleParts.Length > 0 && !reservedWords.ContainsKey(titleParts[0].Trim()))
                    {
                        if (titleParts.Contains("Personal"))
                        {
                        }
                    }
                    continue;
                }

                var windowRect = WindowHandleHelper.GetWindowRectEx(windowHandle);
                var windowHeight = windowRect.Item4;
                var windowWidth = windowRect.Item3;

                WriteLog($"Window Rect {windowRect.Item1} {windowRect.Item2} width {windowRect.Item3} height {windowRect.Item4}");

                // A window taller than 1000 ends the whole scan, so later windows are not checked
                // this tick.
                if (windowHeight > 1000)
                {
                    break;
                }

                Bitmap screenshot = WindowHandleHelper.ScreenCaptureBitmap(windowRect);
                OnScreenCapture(screenshot);

                int foundResult = FindWindowByCV(screenshot);


                switch (foundResult)
                {
                    case 1:
                        WriteLog("Incoming call window found");
                        if (!_incomingCallWindows.Contains(windowHandle))
                        {
                            _incomingCallWindows.Add(windowHandle);
                            WriteLog("Incoming call window added to list");
                        }
                        return 1;
                    case 2:
                        WriteLog("Chat window found");
                        // A chat match becomes 3, which no state handler treats as incoming.
                        return 3;
                }
            }

            return 0;
        }

        public string GetMsTeamsVersion()
        {
            string versionInfo = string.Empty;
            string registryPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\ms-teams.exe";
            // Reads the default value of the App Paths key under HKCU. A missing key or value
            // yields an empty string.
            using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                if (baseKey != null)
                {
                    object value = baseKey.GetValue(null);
                    if (value != null)
                    {
                        versionInfo = value.ToString();
                    }
                }
            }

            if (string.IsNullOrEmpty(versionInfo))
            {
                return string.Empty;
            }

            // The part between "MSTeams_" and the next '_' is taken, for example
            // "...\MSTeams_1.2.3_x64\ms-teams.exe" gives "1.2.3". Without "MSTeams_" the version is
            // an empty string.
            string[] versionParts = versionInfo.Split(new[] { "MSTeams_" }, StringSplitOptions.None);
            return versionParts.Length > 1 ? versionParts[1].Split('_')[0] : string.Empty;
        }

    }
}
