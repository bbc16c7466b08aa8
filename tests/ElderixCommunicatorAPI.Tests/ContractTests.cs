using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Elderix.Communicator.API;
using UcClient;
using Xunit;

namespace ElderixCommunicatorAPI.Tests
{
    /// <summary>Serves the contracts through the UC client stand-in, once for the class.</summary>
    public sealed class UcClientFixture : IDisposable
    {
        public readonly int Port = FreePort();
        public readonly UcClientStandIn UcClient;
        public readonly ServiceHost ChatEventsHost;
        public readonly ChatEvents ChatEvents = new ChatEvents();

        public UcClientFixture()
        {
            string callbacks = string.Format("http://127.0.0.1:{0}/ChatEvents", FreePort());
            ChatEventsHost = new ServiceHost(ChatEvents);
            ChatEventsHost.AddServiceEndpoint(typeof(IChatEventCallbacks), new BasicHttpBinding(), callbacks);
            ChatEventsHost.Open();
            UcClient = new UcClientStandIn(Port, callbacks);
        }

        /// <summary>
        /// Binding port 0 lets the OS pick a free loopback port. The listener is stopped so a host
        /// can bind that port next.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public T Client<T>()
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), UcClientStandIn.Address(Port, typeof(T))).CreateChannel();
        }

        public void Dispose()
        {
            UcClient.Dispose();
            // Abort, unlike Close, does not wait for open calls and does not throw when the host
            // is faulted.
            ChatEventsHost.Abort();
        }
    }

    /// <summary>
    /// ServiceHost is given an instance, which WCF accepts only with InstanceContextMode.Single.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ChatEvents : IChatEventCallbacks
    {
        public readonly List<string> Created = new List<string>();
        /// <summary>
        /// Records "session:DisplayName" of the first contact only, the form the chat test looks
        /// for. An empty list throws here.
        /// </summary>
        public void OnChatSessionCreated(string sessionId, IList<ContactInfo> contactList) { lock (Created) Created.Add(sessionId + ":" + contactList[0].DisplayName); }
        public void OnChatSessionRemoved(string sessionId) { }
        public void OnChatMessage(string sessionId, ContactInfo contact, string message, long epoch) { }
        public void OnAddChatSessionParticipant(string sessionId, IList<ContactInfo> contactList) { }
        public void OnRemoveChatSessionParticipant(string sessionId, IList<ContactInfo> contactList) { }
        public void OnChatTypingIndication(string sessionId, ContactInfo contact, ChatTypingState state) { }
        public void OnChatFileLinkMessage(string sessionId, ContactInfo contact, string url, long epoch, long fileSize) { }
        public void OnAutoReplyChatMessage(string sessionId, ContactInfo contact, string message, long epoch) { }
    }

    public class ContractTests : IClassFixture<UcClientFixture>
    {
        readonly UcClientFixture uc;

        public ContractTests(UcClientFixture uc)
        {
            this.uc = uc;
        }

        [Fact]
        public void CallControlCarriesEndpointsCallsAndSettings()
        {
            ICallControl calls = uc.Client<ICallControl>();
            DeviceEndpoint desk = calls.GetEndpoints().First(e => e.Type == EndpointType.DeskPhone);
            calls.SetActiveDevice(desk);
            // SetActiveDevice comes first because the call is expected on the desk phone's number.
            Assert.Equal(desk.Number, calls.Call("4711").Number);
            Assert.Equal(DeviceCallStates.Established, calls.GetCurrentCallState(desk));
            calls.HoldUnhold(desk);
            Assert.Equal(DeviceCallStates.Held, calls.GetCurrentCallState(desk));
            calls.Hangup(desk);
            calls.SetForwarding(desk, new List<CallForwardingInfo>
            {
                new CallForwardingInfo { FwdType = CallForwardingType.Unconditional, ActivateForward = true, FwdNumber = "4999" },
                new CallForwardingInfo { FwdType = CallForwardingType.NoAnswerExternal, ActivateForward = false, FwdNumber = "" },
            });
            // Entries come back in the order set, including inactive ones with an empty number.
            Assert.Equal(new[] { CallForwardingType.Unconditional, CallForwardingType.NoAnswerExternal }, calls.GetForwarding(desk).Select(f => f.FwdType).ToArray());
            Assert.Equal("4711", calls.GetCallHistoryFirstEntry().Number);
            Assert.Null(calls.GetCallHistoryNextEntry());
        }

        [Fact]
        public void ServiceErrorReachesTheClientWithItsMessageAndEndpoint()
        {
            ICallControl calls = uc.Client<ICallControl>();
            DeviceEndpoint voicemail = calls.GetEndpoints().First(e => e.Type == EndpointType.Voicemail);
            FaultException<ServiceError> fault = Assert.Throws<FaultException<ServiceError>>(() => calls.CallOnDevice(voicemail, "4711"));
            Assert.Equal("Calls cannot be placed from Voicemail", fault.Detail.Message);
            Assert.Equal(voicemail.Id, fault.Detail.DeviceEndpoint.Id);
        }

        [Fact]
        public void ConfigurationKeepsTheLanguage()
        {
            IConfigurationManager configuration = uc.Client<IConfigurationManager>();
            configuration.SetCurrentLanguage(configuration.GetLanguageList()[1]);
            Assert.Equal(configuration.GetLanguageList()[1], configuration.GetCurrentLanguage());
        }

        [Fact]
        public void GroupIdsFromAddContactGroupAreWhatAddMembersTakes()
        {
            IGroupManagementService groups = uc.Client<IGroupManagementService>();
            string id = groups.AddContactGroup("Team");
            groups.AddMembers(id, new List<string> { "c1", "c2" });
            groups.RemoveContactGroup(new List<string> { id });
            Assert.Throws<FaultException<ServiceError>>(() => groups.AddMembers(id, new List<string> { "c1" }));
        }

        [Fact]
        public void StartingAChatCallsTheClientsCallbacks()
        {
            IChatService chat = uc.Client<IChatService>();
            // Lower case "anna berg" must still find contact c1, shown as "Anna Berg".
            chat.StartChatByUsername("anna berg");
            string session = chat.GetChatSessions().Last();
            Assert.Contains(session + ":Anna Berg", uc.ChatEvents.Created);
            Assert.Equal("c1", chat.GetChatSessionParticipants(session).Single().ID);
        }
    }
}
