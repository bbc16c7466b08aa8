using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using Elderix.Communicator.API;
using UcClient;

namespace ElderixCommunicatorAPI.Example
{
    /// <summary>Prints the chat events that the UC client sends to this client.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class ChatEvents : IChatEventCallbacks
    {
        public void OnChatSessionCreated(string sessionId, IList<ContactInfo> contactList) { Console.WriteLine("  event: chat {0} created with {1}", sessionId, string.Join(", ", contactList.Select(c => c.DisplayName))); }
        public void OnChatSessionRemoved(string sessionId) { Console.WriteLine("  event: chat {0} removed", sessionId); }
        public void OnChatMessage(string sessionId, ContactInfo contact, string message, long epoch) { Console.WriteLine("  event: {0} says {1}", contact.DisplayName, message); }
        public void OnAddChatSessionParticipant(string sessionId, IList<ContactInfo> contactList) { }
        public void OnRemoveChatSessionParticipant(string sessionId, IList<ContactInfo> contactList) { }
        public void OnChatTypingIndication(string sessionId, ContactInfo contact, ChatTypingState state) { }
        public void OnChatFileLinkMessage(string sessionId, ContactInfo contact, string url, long epoch, long fileSize) { }
        public void OnAutoReplyChatMessage(string sessionId, ContactInfo contact, string message, long epoch) { }
    }

    static class Program
    {
        static int port;

        static T Client<T>()
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), UcClientStandIn.Address(port, typeof(T))).CreateChannel();
        }

        static void Fault(string what, Action call)
        {
            try
            {
                call();
                Console.WriteLine("{0}: no fault", what);
            }
            catch (FaultException<ServiceError> fault)
            {
                // DeviceEndpoint is null in faults that concern no device.
                Console.WriteLine("{0}: ServiceError \"{1}\"{2}", what, fault.Detail.Message,
                    fault.Detail.DeviceEndpoint == null ? "" : " on " + fault.Detail.DeviceEndpoint.Label);
            }
        }

        static void Main()
        {
            // int.Parse throws if UcClientPort is missing or not a number. The chat callbacks
            // listen on the next port, so both ports must be free.
            port = int.Parse(ConfigurationManager.AppSettings["UcClientPort"]);
            string callbacks = string.Format("http://127.0.0.1:{0}/ChatEvents", port + 1);
            ServiceHost chatEvents = new ServiceHost(new ChatEvents());
            chatEvents.AddServiceEndpoint(typeof(IChatEventCallbacks), new BasicHttpBinding(), callbacks);
            chatEvents.Open();

            using (UcClientStandIn ucClient = new UcClientStandIn(port, callbacks))
            {
                Console.WriteLine("== 2a call control");
                ICallControl calls = Client<ICallControl>();
                IList<DeviceEndpoint> endpoints = calls.GetEndpoints();
                foreach (DeviceEndpoint e in endpoints)
                    Console.WriteLine("endpoint {0} {1} {2} {3}", e.Id, e.Label, e.Type, e.Number);
                // Assumes at least three endpoints, in this order. Fewer throws
                // ArgumentOutOfRangeException.
                DeviceEndpoint desk = endpoints[0], softphone = endpoints[1], voicemail = endpoints[2];
                calls.SetActiveDevice(softphone);
                Console.WriteLine("active device: {0}", calls.GetActiveDevice().Label);
                // Arguments run left to right, so the state is read after Call has placed the
                // call.
                Console.WriteLine("Call 4711 placed on: {0}, state {1}", calls.Call("4711").Label, calls.GetCurrentCallState(softphone));
                // HoldUnhold toggles, so the second call below takes the call off hold again.
                calls.HoldUnhold(softphone);
                Console.WriteLine("after hold: {0}", calls.GetCurrentCallState(softphone));
                calls.HoldUnhold(softphone);
                Console.WriteLine("after unhold: {0}", calls.GetCurrentCallState(softphone));
                // Every active call must have at least one party.
                Console.WriteLine("active calls: {0}", string.Join(", ", calls.GetActiveCalls().Select(c => c.Id + " to " + c.Parties[0].Number)));
                calls.Hangup(softphone);
                calls.CallOnDevice(desk, "4102");
                calls.Transfer(desk, "4103");
                Console.WriteLine("desk after transfer: {0}", calls.GetCurrentCallState(desk));
                ucClient.Ring(desk.Id, "+49301234", "Dora Frank");
                Console.WriteLine("desk rings: {0}", calls.GetCurrentCallState(desk));
                calls.Answer(desk);
                Console.WriteLine("desk answered: {0}", calls.GetCurrentCallState(desk));
                calls.Hangup(desk);
                ucClient.Ring(desk.Id, "+49305678", "Emil Gross");
                calls.Hangup(desk);
                Console.WriteLine("missed calls: {0}", calls.GetMissedCallCount());
                calls.AcknowledgeMissedCalls();
                Console.WriteLine("missed calls after acknowledging: {0}", calls.GetMissedCallCount());
                calls.SetDoNotDisturb(desk, true);
                calls.SetAutoAnswer(softphone, true);
                Console.WriteLine("DND desk {0}, softphone {1}; auto answer softphone {2}", calls.GetDoNotDisturb(desk), calls.GetDoNotDisturb(softphone), calls.GetAutoAnswer(softphone));
                calls.SetForwarding(desk, new List<CallForwardingInfo>
                {
                    new CallForwardingInfo { FwdType = CallForwardingType.BusyExternal, ActivateForward = true, FwdNumber = "4999" },
                    new CallForwardingInfo { FwdType = CallForwardingType.NoAnswerInternal, ActivateForward = true, FwdNumber = "4002" },
                });
                foreach (CallForwardingInfo f in calls.GetForwarding(desk))
                    Console.WriteLine("forward {0} to {1}", f.FwdType, f.FwdNumber);
                // Read, change, write and read again, so the printed values are those the service
                // stored, not the local copy.
                SipSettings sip = calls.GetSipSoftphoneSettings();
                sip.VideoBitRate = VideoBitrates.Bitrate512kbps;
                // MicrophoneOptions must hold at least one entry, and SipSoftPhoneDns too (used
                // below).
                sip.MicrophoneDevice = sip.MicrophoneOptions[0];
                calls.SetSipSoftphoneSettings(sip);
                sip = calls.GetSipSoftphoneSettings();
                Console.WriteLine("SIP settings: {0}, microphone {1}, DNs {2}", sip.VideoBitRate, sip.MicrophoneDevice, string.Join(", ", sip.SipSoftPhoneDns));
                calls.ActivateSipSoftphone(sip.SipSoftPhoneDns[0]);
                Console.WriteLine("SIP softphone connected: {0}", calls.IsSIPSoftphoneConnected());
                calls.HotDeskIn("5001", "1234", desk.Number);
                calls.HotDeskOut("5001", desk.Number);
                Console.WriteLine("hot desk 5001 in and out on {0}", desk.Number);
                // The history is a cursor kept by the service. First restarts it, Next advances
                // it, and null ends it.
                for (CallEntry entry = calls.GetCallHistoryFirstEntry(); entry != null; entry = calls.GetCallHistoryNextEntry())
                    Console.WriteLine("history: {0} {1} {2}", entry.Type, entry.Number, entry.Name);
                Console.WriteLine("last dialed: {0}", string.Join(", ", calls.GetLast5DialedNumbers().Select(c => c.Number)));
                Console.WriteLine("cached outbound numbers: {0}", calls.CachedOutboundDialedNumbersCount());
                // These two calls are expected to fault, and Fault prints the fault's detail.
                Fault("Call with an empty number", () => calls.Call(""));
                Fault("Call on voicemail", () => calls.CallOnDevice(voicemail, "4711"));

                Console.WriteLine("== 2b configuration");
                IConfigurationManager configuration = Client<IConfigurationManager>();
                Console.WriteLine("PBX {0}, languages {1}", configuration.GetPbxType(), string.Join(", ", configuration.GetLanguageList()));
                configuration.SetCurrentLanguage("de-DE");
                Console.WriteLine("language: {0}", configuration.GetCurrentLanguage());
                configuration.ConfigureClickToCall(true, "_F9");
                Console.WriteLine("click to call: {0}", configuration.GetConfigureClickToCall());
                Fault("SetCurrentLanguage xx-XX", () => configuration.SetCurrentLanguage("xx-XX"));

                Console.WriteLine("== 2c contact groups");
                IGroupManagementService groups = Client<IGroupManagementService>();
                // Later calls use the ids that AddContactGroup returns, not the group names.
                string team = groups.AddContactGroup("Team"), support = groups.AddContactGroup("Support");
                Console.WriteLine("groups: {0}, {1}", team, support);
                groups.AddMembers(team, new List<string> { "c1", "c2" });
                groups.RemoveMembers(team, new List<string> { "c2" });
                groups.RemoveContactGroup(new List<string> { support });
                Fault("AddMembers to the removed group", () => groups.AddMembers(support, new List<string> { "c3" }));

                Console.WriteLine("== 2d chat");
                IChatService chat = Client<IChatService>();
                chat.StartChatById("c1");
                chat.StartChatByUsername("Ben Kurz");
                foreach (string session in chat.GetChatSessions())
                    Console.WriteLine("session {0}: {1}", session, string.Join(", ", chat.GetChatSessionParticipants(session).Select(c => c.DisplayName)));
                Fault("StartChatById c9", () => chat.StartChatById("c9"));

                Console.WriteLine("== 2e data contracts");
                // The cast prints the enum's underlying number next to its name.
                Console.WriteLine("a new SipSettings: {0} ({1} kbps)", new SipSettings().VideoBitRate, (int)new SipSettings().VideoBitRate);
            }
            chatEvents.Close();
        }
    }
}
