/*
 * Holds the shared data contracts for presence, contacts, groups, dynamic status routing, device
 * endpoints, hot keys and service errors. Each class has an internal constructor, so only this
 * assembly creates instances, and client code receives them from the service. DeviceEndpoint is
 * the link between them: DynamicStatus uses it for call routing choices, PreferentialContact uses
 * it as a ring target, and ServiceError uses it to name the device that failed. Contacts refer to
 * their phone, email and messenger details through ContactItemDetail pairs of a value and a label.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Elderix.Communicator.API
{
    #region Client Common Data Contracts

    /// <summary>
    /// Bundles one user's IM and telephony state with an advisory text, and is what presence update
    /// events carry.
    /// </summary>
    public class UserStatus
    {
        internal UserStatus() { }

        //Username
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public IMState ImState { get; set; }
        [DataMember]
        public TelephonyState TelephonyState { get; set; }
        /// <summary>
        /// This represents the status like: "At Lunch", "Gone Home".
        /// These are defined as pairs in ACC.
        /// </summary>
        [DataMember]
        public string Advisory { get; set; }
        /// <summary>
        /// If Advisory states a custom message, UCA would pass the custom message in this property.
        /// It is supplied by the Web Services API
        /// </summary>
        [DataMember]
        public string CustomText { get; set; }
    }

    [DataContract]
    public class ContactInfo
    {
        internal ContactInfo() { }

        /// <summary>
        /// Contact Id, in the format: local:10:2
        /// </summary>
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        /// <summary>
        /// DisplayName is always equalated with first name plus last name.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        /// <summary>
        /// Note: These are internal numbers, external numbers are not resolved correctly by this API.
        /// </summary>
        [DataMember]
        public IList<ContactItemDetail> Phones { get; set; }
        [DataMember]
        public IList<ContactItemDetail> Emails { get; set; }
        [DataMember]
        public IList<ContactItemDetail> Messengers { get; set; }
        /// <summary>
        /// This default and the next two are set separately from the Phones, Emails and Messengers
        /// lists, and nothing in this class makes them agree.
        /// </summary>
        [DataMember]
        public ContactItemDetail DefaultPhone { get; set; }
        [DataMember]
        public ContactItemDetail DefaultEmail { get; set; }
        [DataMember]
        public ContactItemDetail DefaultMessenger { get; set; }
    }

    /// <summary>
    /// A named status profile, identified by a long Id, that decides where calls are placed and
    /// sent, what happens while busy or unanswered, and whether video and IM are accepted.
    /// </summary>
    [DataContract]
    public class DynamicStatus
    {
        internal DynamicStatus() { }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string DefaultMessage { get; set; }
        [DataMember]
        public string IMAutoReply { get; set; }
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public IList<PreferentialContact> PreferentialContacts { get; set; }
        /// <summary>
        /// The four endpoint fields each hold a whole DeviceEndpoint, so each routing choice points
        /// at one specific device.
        /// </summary>
        [DataMember]
        public DeviceEndpoint MakeCallsFrom { get; set; }
        [DataMember]
        public DeviceEndpoint SendCallsTo { get; set; }
        [DataMember]
        public bool AcceptVideo { get; set; }
        [DataMember]
        public bool AcceptIM { get; set; }
        [DataMember]
        public DeviceEndpoint WhenOnThePhone { get; set; }
        [DataMember]
        public DeviceEndpoint IfNoAnswer { get; set; }
        [DataMember]
        public bool DoNotDisturb { get; set; }
        [DataMember]
        public bool AutoAnswer { get; set; }
    }

    /// <summary>
    /// Describes a single phone device, giving its number, its type and its live call, DND,
    /// auto-answer and online state.
    /// </summary>
    [DataContract]
    public class DeviceEndpoint
    {
        internal DeviceEndpoint() { }

        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public EndpointType Type { get; set; }
        [DataMember]
        public string Number { get; set; }
        [DataMember]
        public bool DialableFrom { get; set; }
        [DataMember]
        public DeviceCallStates CallState { get; set; }
        [DataMember]
        public bool IsAutoAnswerEnabled { get; set; }
        [DataMember]
        public bool IsDndEnabled { get; set; }
        [DataMember]
        public bool IsOnline { get; set; }
        [DataMember]
        public bool IsSipSoftPhone { get; set; }

        [DataMember]
        public bool IsMinetSoftPhone { get; set; }
    }

    /// <summary>
    /// Lists its members by id strings, not ContactInfo objects, so callers must look each contact
    /// up separately.
    /// </summary>
    [DataContract]
    public class GroupInfo
    {
        internal GroupInfo() { }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public IList<string> ContactIds { get; set; }
    }


    [DataContract]
    public class PreferentialContact
    {
        internal PreferentialContact() { }

        [DataMember]
        public string Number { get; set; } // This is: ContactID
        [DataMember]
        public DeviceEndpoint SendTo { get; set; } // This is: RingAllSubscribedExtensions
        [DataMember]
        public Condition Condition { get; set; } // This is: EscalationTime
        [DataMember]
        public bool Enabled { get; set; }
        [DataMember]
        public long Id { get; set; } // This is: RingListPosition
    }

    /// <summary>
    /// Immediately is value 0, so a PreferentialContact created without a Condition rings at once.
    /// </summary>
    [DataContract]
    public enum Condition
    {
        [EnumMember]
        Immediately,
        /// <summary>
        /// Do not answer is the term that used by the Communicator Client.
        /// </summary>
        [EnumMember]
        WhenNotAnswered
    }

    #region Supporting Contacts Card Features
    [DataContract]
    public class ContactItemDetail
    {
        internal ContactItemDetail() { }

        [DataMember]
        public string Detail { get; set; }
        [DataMember]
        public string Label { get; set; }
    }
    #endregion

    /// <summary>
    /// The values are set explicitly and jump from 57 to 112 between the digit group and the F-key
    /// group, so the members cannot be treated as a contiguous range. Every name starts with an
    /// underscore, because a C# identifier cannot begin with a digit.
    /// </summary>
    [DataContract]
    public enum HotKeyCode
    {
        [EnumMember]
        _0 = 48,
        [EnumMember]
        _1 = 49,
        [EnumMember]
        _2 = 50,
        [EnumMember]
        _3 = 51,
        [EnumMember]
        _4 = 52,
        [EnumMember]
        _5 = 53,
        [EnumMember]
        _6 = 54,
        [EnumMember]
        _7 = 55,
        [EnumMember]
        _8 = 56,
        [EnumMember]
        _9 = 57,
        [EnumMember]
        _F1 = 112,
        [EnumMember]
        _F2 = 113,
        [EnumMember]
        _F3 = 114,
        [EnumMember]
        _F4 = 115,
        [EnumMember]
        _F5 = 116,
        [EnumMember]
        _F6 = 117,
        [EnumMember]
        _F7 = 118,
        [EnumMember]
        _F8 = 119,
        [EnumMember]
        _F9 = 120,
        [EnumMember]
        _F10 = 121,
        [EnumMember]
        _F11 = 122,
        [EnumMember]
        _F12 = 123
    }
    
    /// <summary>
    /// Serves as the detail type in the services' FaultContract attributes, so a client catches it
    /// as FaultException&lt;ServiceError&gt;.
    /// </summary>
    [DataContract]
    public class ServiceError
    {
        internal ServiceError(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Chains to the message constructor first, so Message is set before the endpoint is
        /// attached.
        /// </summary>
        internal ServiceError(string message, DeviceEndpoint devEndpoint)
            : this(message)
        {
            this.DeviceEndpoint = devEndpoint;
        }

        /// <summary>
        /// Tells which error occurred.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
        /// <summary>
        /// The device endpoint which is responsible for the error.
        /// </summary>
        [DataMember]
        public DeviceEndpoint DeviceEndpoint { get; set; }
    }

    #endregion
}
