/*
 * Declares the chat service contract and the callback contract the service uses to push chat
 * events. Every callback names its session by a string sessionId, which matches the ids
 * GetChatSessions returns. Messages, typing state, file links and auto-replies each identify the
 * sending contact, and the timed ones also carry a long epoch.
 */
using System.Collections.Generic;
using System.ServiceModel;


namespace Elderix.Communicator.API
{
    [ServiceContract]
    public interface IChatEventCallbacks
    {
        /// <summary>
        /// Delivers the full participant list when a session opens, while the add and remove
        /// callbacks carry only the changed contacts.
        /// </summary>
        [OperationContract]
        void OnChatSessionCreated(string sessionId, IList<ContactInfo> contactList);
        [OperationContract]
        void OnChatSessionRemoved(string sessionId);
        [OperationContract]
        void OnChatMessage(string sessionId, ContactInfo contact, string message, long epoch);
        [OperationContract]
        void OnAddChatSessionParticipant(string sessionId, IList<ContactInfo> contactList);
        [OperationContract]
        void OnRemoveChatSessionParticipant(string sessionId, IList<ContactInfo> contactList);
        [OperationContract]
        void OnChatTypingIndication(string sessionId, ContactInfo contact, ChatTypingState state);
        [OperationContract]
        void OnChatFileLinkMessage(string sessionId, ContactInfo contact, string url, long epoch, long fileSize);
        [OperationContract]
        void OnAutoReplyChatMessage(string sessionId, ContactInfo contact, string message, long epoch);
    }

    [ServiceContract]
    public interface IChatService
    {
        /// <summary>
        /// Only these three operations declare ServiceError as a fault, so only they can report
        /// failure to a client as a typed WCF fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void StartChatById(string contactId);
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void StartChatByUsername(string username);
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetChatNotification(bool enabled);
        /// <summary>
        /// This operation and the next declare no fault contract.
        /// </summary>
        [OperationContract]
        IList<string> GetChatSessions();
        [OperationContract]
        IList<ContactInfo> GetChatSessionParticipants(string sessionId);
    }
}
