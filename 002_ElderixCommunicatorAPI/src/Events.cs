/*
 * Declares the exception raised when the API cannot be used, and the EventArgs classes that carry
 * presence, call, device, chat, logon, softphone, hot-desk and generic event data. Each args class
 * is a plain property bag with public setters, and the raiser fills only the fields that apply to
 * the event.
 */
using System;
using System.Collections.Generic;

namespace Elderix.Communicator.API
{
    /// <summary>
    /// Always carries the same fixed message, and the parameterless constructor takes no detail.
    /// </summary>
    public class ApiNotReadyException : Exception
    {
        public ApiNotReadyException()
            : base("UCA API is not ready or not licensed.")
        {
        }
    }

    public class PresenceStatusUpdateEventArgs : EventArgs
    {
        public string UserId { get; set; }
        public UserStatus UserStatus { get; set; }
    }

    public class CallEventArgs : EventArgs
    {
        public DeviceEndpoint Endpoint { get; set; }
        public string SessionId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
	
	/// <summary>
	/// Holds enabled state, a forwarding list and an error string together, so one args type can
	/// report toggles, forwarding results or failures.
	/// </summary>
	public class DeviceEventArgs : EventArgs
    {
        public DeviceEndpoint Endpoint { get; set; }
        public bool Enabled { get; set; }
        public IList<CallForwardingInfo> ForwardingInfo { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// Covers all chat callbacks at once; fields such as Url and FileSize are only meaningful for
    /// file-link messages.
    /// </summary>
    public class ChatEventArgs : EventArgs
    {
        public string SessionId { get; set; }
        public IList<ContactInfo> Contacts { get; set; }
        public string Message { get; set; }
        public long Epoch { get; set; }
        public ChatTypingState TypingState { get; set; }
        public string Url { get; set; }
        public long FileSize { get; set; }
        public ContactInfo Contact { get; set; }
    }

    public class LogonEventArgs : EventArgs
    {
        public bool LoggedOn { get; set; }
    }

    public class SoftphoneActivatedEventArgs : EventArgs
    {
        public string SipSoftphoneDn { get; set; }
        public string NewOwnerDescription { get; set; }
    }

    public class HotDeskEventArgs : EventArgs
    {
        public string UserDn { get; set; }
        public string Error { get; set; }
    }

    public class UCAEventArgs : EventArgs
    {
        public string EventName { get; set; }
    }
}
