// Stand-in for the UC client that serves the Elderix Communicator API (a host program that
// commands a phone system, which cannot be had here). It serves ICallControl,
// IConfigurationManager, IGroupManagementService and IChatService in memory as WCF services on
// 127.0.0.1, and calls the client's IChatEventCallbacks endpoint when a chat starts. Calls that
// arrive from the phone system are played with Ring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Elderix.Communicator.API;

namespace UcClient
{
    public sealed class UcClientStandIn : IDisposable
    {
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private readonly CallControlService callControl = new CallControlService();

        /// <param name="port">The port of the services, at http://127.0.0.1:port/ContractName.</param>
        /// <param name="chatCallbackAddress">Where the client hosts its IChatEventCallbacks.</param>
        public UcClientStandIn(int port, string chatCallbackAddress)
        {
            Host(callControl, typeof(ICallControl), port);
            Host(new ConfigurationService(), typeof(IConfigurationManager), port);
            Host(new GroupService(), typeof(IGroupManagementService), port);
            Host(new ChatService(chatCallbackAddress), typeof(IChatService), port);
        }

        public static string Address(int port, Type contract)
        {
            return string.Format("http://127.0.0.1:{0}/{1}", port, contract.Name);
        }

        private void Host(object service, Type contract, int port)
        {
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, new BasicHttpBinding(), Address(port, contract));
            host.Open();
            hosts.Add(host);
        }

        /// <summary>A call from the phone system rings on the endpoint.</summary>
        public void Ring(long endpointId, string fromNumber, string fromName)
        {
            callControl.Ring(endpointId, fromNumber, fromName);
        }

        public void Dispose()
        {
            foreach (ServiceHost host in hosts)
                host.Abort();
        }

        internal static FaultException<ServiceError> Fault(string message, DeviceEndpoint endpoint = null)
        {
            return new FaultException<ServiceError>(new ServiceError(message, endpoint), message);
        }

        /// <summary>The phone system's directory, which chats and groups look contacts up in.</summary>
        internal static readonly ContactInfo[] Directory =
        {
            Contact("c1", "Anna", "Berg", "4101"),
            Contact("c2", "Ben", "Kurz", "4102"),
            Contact("c3", "Clara", "Lind", "4103"),
        };

        private static ContactInfo Contact(string id, string first, string last, string number)
        {
            ContactItemDetail phone = new ContactItemDetail { Detail = number, Label = "Work" };
            return new ContactInfo
            {
                ID = id, FirstName = first, LastName = last, DisplayName = first + " " + last,
                Phones = new List<ContactItemDetail> { phone }, DefaultPhone = phone
            };
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class CallControlService : ICallControl
    {
        private readonly List<DeviceEndpoint> endpoints = new List<DeviceEndpoint>
        {
            new DeviceEndpoint { Id = 1, Label = "Desk phone", Type = EndpointType.DeskPhone, Number = "4001", DialableFrom = true, IsOnline = true, CallState = DeviceCallStates.Idle },
            new DeviceEndpoint { Id = 2, Label = "SIP softphone", Type = EndpointType.SoftPhone, Number = "4002", DialableFrom = true, IsOnline = true, IsSipSoftPhone = true, CallState = DeviceCallStates.Idle },
            new DeviceEndpoint { Id = 3, Label = "Voicemail", Type = EndpointType.Voicemail, Number = "4999", CallState = DeviceCallStates.Idle },
        };
        private readonly List<DeviceCall> calls = new List<DeviceCall>();
        private readonly List<CallEntry> history = new List<CallEntry>();
        private readonly Dictionary<long, IList<CallForwardingInfo>> forwarding = new Dictionary<long, IList<CallForwardingInfo>>();
        private readonly HashSet<string> cachedOutbound = new HashSet<string>();
        private SipSettings sipSettings = new SipSettings();
        private long activeId = 1;
        private int historyCursor, missedCalls, nextCall = 1;
        private string inlineText = "", activeSipDn, hotDeskUser;
        private bool promptToEdit;

        private DeviceEndpoint Find(DeviceEndpoint endpoint)
        {
            DeviceEndpoint found = endpoint == null ? null : endpoints.FirstOrDefault(e => e.Id == endpoint.Id);
            if (found == null)
                throw UcClientStandIn.Fault("Unknown device endpoint", endpoint);
            return found;
        }

        private DeviceCall CallOn(DeviceEndpoint endpoint)
        {
            DeviceCall call = calls.FirstOrDefault(c => c.Endpoint.Id == endpoint.Id);
            if (call == null)
                throw UcClientStandIn.Fault("No call on " + endpoint.Label, endpoint);
            return call;
        }

        private void Log(CallType type, string name, string number, string callId, DeviceEndpoint endpoint)
        {
            history.Insert(0, new CallEntry { Type = type, Name = name, Number = number, Id = callId, Date = DateTime.Now, Extension = endpoint.Number });
            if (type == CallType.Missed)
                missedCalls++;
        }

        internal void Ring(long endpointId, string number, string name)
        {
            DeviceEndpoint endpoint = Find(new DeviceEndpoint { Id = endpointId });
            endpoint.CallState = DeviceCallStates.Received;
            calls.Add(new DeviceCall
            {
                Id = "call-" + nextCall++, Endpoint = endpoint,
                Parties = new List<DeviceCallParty> { new DeviceCallParty { Id = number, Name = name, Number = number } }
            });
        }

        public void SetInlineText(string inlineText) { this.inlineText = inlineText ?? ""; }

        public IList<DeviceEndpoint> GetEndpoints() { return endpoints; }

        public CallEntry GetCallHistoryFirstEntry()
        {
            historyCursor = 0;
            return GetCallHistoryNextEntry();
        }

        public CallEntry GetCallHistoryNextEntry()
        {
            return historyCursor < history.Count ? history[historyCursor++] : null;
        }

        public IList<CallEntry> GetLast5DialedNumbers()
        {
            return history.Where(h => h.Type == CallType.Outgoing).Take(5).ToList();
        }

        public IList<CallEntry> Get5MostFrequentlyDialedNumbers()
        {
            return history.Where(h => h.Type == CallType.Outgoing).GroupBy(h => h.Number)
                .OrderByDescending(g => g.Count()).Select(g => g.First()).Take(5).ToList();
        }

        public IList<DeviceCall> GetActiveCalls() { return calls; }

        public void ShowCallWindow(string callID)
        {
            if (calls.All(c => c.Id != callID))
                throw UcClientStandIn.Fault("Unknown call " + callID);
        }

        public void CallOnDevice(DeviceEndpoint deviceEndpoint, string number)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            if (string.IsNullOrWhiteSpace(number))
                throw UcClientStandIn.Fault("No number to call", endpoint);
            if (!endpoint.DialableFrom)
                throw UcClientStandIn.Fault("Calls cannot be placed from " + endpoint.Label, endpoint);
            if (endpoint.CallState != DeviceCallStates.Idle)
                throw UcClientStandIn.Fault(endpoint.Label + " is busy", endpoint);
            string dialed = inlineText + number;
            DeviceCall call = new DeviceCall
            {
                Id = "call-" + nextCall++, Endpoint = endpoint,
                Parties = new List<DeviceCallParty> { new DeviceCallParty { Id = dialed, Number = dialed } }
            };
            calls.Add(call);
            endpoint.CallState = DeviceCallStates.Established;
            cachedOutbound.Add(dialed);
            Log(CallType.Outgoing, "", dialed, call.Id, endpoint);
        }

        public DeviceEndpoint Call(string number, bool translationRequired = true)
        {
            DeviceEndpoint active = GetActiveDevice();
            CallOnDevice(active, number);
            return active;
        }

        public void HoldUnhold(DeviceEndpoint deviceEndpoint)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            CallOn(endpoint);
            endpoint.CallState = endpoint.CallState == DeviceCallStates.Held ? DeviceCallStates.Established : DeviceCallStates.Held;
        }

        public void Answer(DeviceEndpoint deviceEndpoint)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            DeviceCall call = CallOn(endpoint);
            if (endpoint.CallState != DeviceCallStates.Received)
                throw UcClientStandIn.Fault("No ringing call on " + endpoint.Label, endpoint);
            endpoint.CallState = DeviceCallStates.Established;
            Log(CallType.Incoming, call.Parties[0].Name, call.Parties[0].Number, call.Id, endpoint);
        }

        public void Hangup(DeviceEndpoint deviceEndpoint)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            DeviceCall call = CallOn(endpoint);
            if (endpoint.CallState == DeviceCallStates.Received)
                Log(CallType.Missed, call.Parties[0].Name, call.Parties[0].Number, call.Id, endpoint);
            calls.Remove(call);
            endpoint.CallState = DeviceCallStates.Idle;
        }

        public void Transfer(DeviceEndpoint deviceEndpoint, string destination)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            DeviceCall call = CallOn(endpoint);
            if (string.IsNullOrWhiteSpace(destination))
                throw UcClientStandIn.Fault("No transfer destination", endpoint);
            calls.Remove(call);
            endpoint.CallState = DeviceCallStates.Idle;
        }

        public bool GetAutoAnswer(DeviceEndpoint deviceEndpoint) { return Find(deviceEndpoint).IsAutoAnswerEnabled; }

        public void SetAutoAnswer(DeviceEndpoint deviceEndpoint, bool enabled) { Find(deviceEndpoint).IsAutoAnswerEnabled = enabled; }

        public bool GetDoNotDisturb(DeviceEndpoint deviceEndpoint) { return Find(deviceEndpoint).IsDndEnabled; }

        public void SetDoNotDisturb(DeviceEndpoint deviceEndpoint, bool enabled) { Find(deviceEndpoint).IsDndEnabled = enabled; }

        public void SetForwarding(DeviceEndpoint deviceEndpoint, IList<CallForwardingInfo> callFwdInfoList)
        {
            DeviceEndpoint endpoint = Find(deviceEndpoint);
            if (callFwdInfoList.Any(f => f.ActivateForward && string.IsNullOrWhiteSpace(f.FwdNumber)))
                throw UcClientStandIn.Fault("An active forward needs a number", endpoint);
            forwarding[endpoint.Id] = callFwdInfoList;
        }

        public IList<CallForwardingInfo> GetForwarding(DeviceEndpoint fromDevice)
        {
            IList<CallForwardingInfo> list;
            return forwarding.TryGetValue(Find(fromDevice).Id, out list) ? list : new List<CallForwardingInfo>();
        }

        public void SetActiveDevice(DeviceEndpoint deviceEndpoint) { activeId = Find(deviceEndpoint).Id; }

        public DeviceEndpoint GetActiveDevice() { return endpoints.First(e => e.Id == activeId); }

        public SipSettings GetSipSoftphoneSettings()
        {
            sipSettings.MicrophoneOptions = new List<string> { "Headset microphone", "Built-in microphone" };
            sipSettings.SpeakerOptions = new List<string> { "Headset", "Speakers" };
            sipSettings.AlertOptions = new List<string> { "Headset", "Speakers" };
            sipSettings.CameraOptions = new List<string> { "Built-in camera" };
            sipSettings.SipSoftPhoneDns = endpoints.Where(e => e.IsSipSoftPhone).Select(e => e.Number).ToList();
            return sipSettings;
        }

        public void SetSipSoftphoneSettings(SipSettings sipSettings)
        {
            if (sipSettings == null)
                throw UcClientStandIn.Fault("No SIP settings");
            this.sipSettings = sipSettings;
        }

        public void ActivateSipSoftphone(string sipSoftphoneDn)
        {
            if (!GetSipSoftphoneSettings().SipSoftPhoneDns.Contains(sipSoftphoneDn))
                throw UcClientStandIn.Fault("Unknown SIP softphone " + sipSoftphoneDn);
            activeSipDn = sipSoftphoneDn;
        }

        public void DeactivateSipSoftphone() { activeSipDn = null; }

        public DeviceCallStates GetCurrentCallState(DeviceEndpoint deviceEndpoint) { return Find(deviceEndpoint).CallState; }

        public bool GetPromptToEditOutboundNumbers() { return promptToEdit; }

        public void SetPromptToEditOutboundNumbers(bool prompt) { promptToEdit = prompt; }

        public void ClearCachedOutboundDialedNumbers() { cachedOutbound.Clear(); }

        public int CachedOutboundDialedNumbersCount() { return cachedOutbound.Count; }

        public void HotDeskIn(string userDn, string pin, string baseDn)
        {
            if (string.IsNullOrWhiteSpace(userDn) || string.IsNullOrWhiteSpace(pin) || endpoints.All(e => e.Number != baseDn))
                throw UcClientStandIn.Fault("Hot desk login refused");
            hotDeskUser = userDn;
        }

        public void HotDeskOut(string userDn, string baseDn)
        {
            if (hotDeskUser != userDn)
                throw UcClientStandIn.Fault(userDn + " is not hot-desked");
            hotDeskUser = null;
        }

        public string GetDialPrefix() { return inlineText; }

        public int GetExtensionLength() { return endpoints[0].Number.Length; }

        public bool IsSIPSoftphoneConnected() { return activeSipDn != null; }

        public int GetMissedCallCount() { return missedCalls; }

        public void AcknowledgeMissedCalls() { missedCalls = 0; }

        public void ShowTrayBarIcon(bool IsShow) { }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class ConfigurationService : IConfigurationManager
    {
        private readonly List<string> languages = new List<string> { "en-US", "de-DE", "fr-FR", "ko-KR" };
        private string language = "en-US", clickToCall = "False;";

        public PbxType GetPbxType() { return PbxType.SXPbx; }

        public IList<string> GetLanguageList() { return languages; }

        public string GetCurrentLanguage() { return language; }

        public void SetCurrentLanguage(string lang)
        {
            if (!languages.Contains(lang))
                throw UcClientStandIn.Fault("Unsupported language " + lang);
            language = lang;
        }

        public void ConfigureClickToCall(bool enabled, string KeyCode)
        {
            HotKeyCode code;
            if (enabled && !Enum.TryParse(KeyCode, out code))
                throw UcClientStandIn.Fault("Unknown hot key " + KeyCode);
            clickToCall = enabled + ";" + KeyCode;
        }

        public string GetConfigureClickToCall() { return clickToCall; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class GroupService : IGroupManagementService
    {
        private readonly Dictionary<string, GroupInfo> groups = new Dictionary<string, GroupInfo>();
        private int nextGroup = 1;

        private GroupInfo Group(string groupId)
        {
            GroupInfo group;
            if (groupId == null || !groups.TryGetValue(groupId, out group))
                throw UcClientStandIn.Fault("Unknown contact group " + groupId);
            return group;
        }

        public string AddContactGroup(string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName))
                throw UcClientStandIn.Fault("A contact group needs a name");
            string id = "group-" + nextGroup++;
            groups[id] = new GroupInfo { Name = groupName, ContactIds = new List<string>() };
            return id;
        }

        public void RemoveContactGroup(IList<string> contactGroupIds)
        {
            foreach (string id in contactGroupIds)
                Group(id);
            foreach (string id in contactGroupIds)
                groups.Remove(id);
        }

        public void AddMembers(string groupId, IList<string> contactIds)
        {
            GroupInfo group = Group(groupId);
            string unknown = contactIds.FirstOrDefault(c => UcClientStandIn.Directory.All(d => d.ID != c));
            if (unknown != null)
                throw UcClientStandIn.Fault("Unknown contact " + unknown);
            foreach (string id in contactIds.Where(c => !group.ContactIds.Contains(c)))
                group.ContactIds.Add(id);
        }

        public void RemoveMembers(string groupId, IList<string> contactIds)
        {
            GroupInfo group = Group(groupId);
            foreach (string id in contactIds)
                group.ContactIds.Remove(id);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class ChatService : IChatService
    {
        private readonly string callbackAddress;
        private readonly Dictionary<string, IList<ContactInfo>> sessions = new Dictionary<string, IList<ContactInfo>>();
        private bool notify = true;
        private int nextSession = 1;

        public ChatService(string callbackAddress)
        {
            this.callbackAddress = callbackAddress;
        }

        private void Start(ContactInfo contact, string asked)
        {
            if (contact == null)
                throw UcClientStandIn.Fault("No contact " + asked);
            string id = "chat-" + nextSession++;
            sessions[id] = new List<ContactInfo> { contact };
            if (!notify)
                return;
            ChannelFactory<IChatEventCallbacks> factory = new ChannelFactory<IChatEventCallbacks>(new BasicHttpBinding(), callbackAddress);
            try
            {
                factory.CreateChannel().OnChatSessionCreated(id, sessions[id]);
            }
            finally
            {
                factory.Abort();
            }
        }

        public void StartChatById(string contactId)
        {
            Start(UcClientStandIn.Directory.FirstOrDefault(c => c.ID == contactId), contactId);
        }

        public void StartChatByUsername(string username)
        {
            Start(UcClientStandIn.Directory.FirstOrDefault(c => string.Equals(c.DisplayName, username, StringComparison.OrdinalIgnoreCase)), username);
        }

        public void SetChatNotification(bool enabled) { notify = enabled; }

        public IList<string> GetChatSessions() { return sessions.Keys.ToList(); }

        public IList<ContactInfo> GetChatSessionParticipants(string sessionId)
        {
            IList<ContactInfo> participants;
            return sessions.TryGetValue(sessionId, out participants) ? participants : new List<ContactInfo>();
        }
    }
}
