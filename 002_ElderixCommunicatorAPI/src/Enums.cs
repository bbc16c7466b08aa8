using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Elderix.Communicator.API
{
    #region Client Common Enums

    /// <summary>
    /// Sent with every chat typing indication, so reordering or renaming members changes what older
    /// clients deserialize.
    /// </summary>
    [DataContract]
    public enum ChatTypingState
    {
        [EnumMember]
        Typing,
        [EnumMember]
        Idle,
        [EnumMember]
        Unknown
    }
    #endregion

    #region Presence Manager Enums

    /// <summary>
    /// Represents the computed presence of a user.
    /// The computed presence is calculated using the explicit and implicit presence of the user.
    /// </summary>
    public enum IMState
    {
        /// <summary>
        /// The user appears to be online and available for contact.
        /// </summary>
        [EnumMember]
        Available,
        /// <summary>
        /// The user appears to be offline for the purpose of immediate communications. 
        /// Contact from other users will be delivered to an alternative service such as a mailbox or an automatic response.
        /// </summary>
        [EnumMember]
        Offline,
        /// <summary>
        /// The user appears to be unavailable at the moment, but may respond soon.
        /// </summary>
        [EnumMember]
        Away,
        /// <summary>
        /// The user appears to be unavailable for contact at the moment, probably due to prolonged work.
        /// </summary>
        [EnumMember]
        Busy,
        [EnumMember]
        AppearOffline,
        [EnumMember]
        Unknown
    }

    /// <summary>
    /// Represents the phone state of a user.
    /// </summary>
    public enum TelephonyState
    {
        [EnumMember]
        Idle,
        [EnumMember]
        OnThePhone,
        [EnumMember]
        Unknown
    }

    #endregion

    #region Call Manager Enums
    /// <summary>
    /// The values skip 3, so code that loops over a range or casts a raw integer must not assume
    /// the numbers are contiguous.
    /// </summary>
    public enum DeviceCallStates
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Delivered = 1,
        [EnumMember]
        Established = 2,
        [EnumMember]
        Failed = 4,
        [EnumMember]
        Held = 5,
        [EnumMember]
        Idle = 6,
        [EnumMember]
        Originated = 7,
        [EnumMember]
        OutOfService = 8,
        [EnumMember]
        Queued = 9,
        [EnumMember]
        Received = 10,
        [EnumMember]
        Unavailable = 11,
        [EnumMember]
        FeatureDisabled = 12,
        [EnumMember]
        FeatureEnabled = 13,
        [EnumMember]
        ExtensionInUse = 14
    }

    /// <summary>
    /// The members carry no explicit values, so reordering them changes the numbers behind any
    /// stored or cast value.
    /// </summary>
    [DataContract]
    public enum EndpointType
    {
        /// <summary>
        /// Communicator is in control of the called phone.
        /// </summary>
        [EnumMember]
        DeskPhone,
        /// <summary>
        /// Communicator is driving the SIP soft phone.
        /// </summary>
        [EnumMember]
        SoftPhone,
        [EnumMember]
        PRG,
        [EnumMember]
        EHDU,
        [EnumMember]
        Voicemail,
        /// <summary>
        /// Communicator places a call via the MiCollab server and control the called mobile phone.
        /// </summary>
        [EnumMember]
        MobileExt,
        /// <summary>
        /// The type when there's no call associated with any endpoint.
        /// Free device call type is not defined in this enum because no more
        /// than one call can be placed on a free device.
        /// </summary>
        [EnumMember]
        Other
    }

    /// <summary>
    /// Represents a call that has multiple parties.
    /// If the call is an external call, there should be at least one member in the Parties list which has all detailed information about this call.
    /// 
    /// It is the client's responsibility to resolve each party's name, andf the client developer might need "Directory lookup" to accomplish this.
    /// </summary>
    [DataContract]
    public class DeviceCall
    {
        /// <summary>
        /// The internal constructor keeps callers in other assemblies from creating instances; the
        /// data contract serializer still builds them on the receiving side.
        /// </summary>
        internal DeviceCall() { }

        /// <summary>
        /// Unique Session Id of the call
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Endpoint the call is on.
        /// </summary>
        [DataMember]
        public DeviceEndpoint Endpoint { get; set; }

        /// <summary>
        /// Details of each party (caller) on this call.
        /// </summary>
        [DataMember]
        public IList<DeviceCallParty> Parties { get; set; }
    }

    /// <summary>
    /// Represents detailed information for each party on a given call.
    /// </summary>
    [DataContract]
    public class DeviceCallParty
    {
        internal DeviceCallParty() { }

        /// <summary>
        /// Id of the call party.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Party name. If it's a conference call, this will be «Audio Conference Call».
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Number of the call party. If it's a conference call, the number will be the corresponding audio bridge number.
        /// </summary>
        [DataMember]
        public string Number { get; set; }
    }

    /// <summary>
    /// Call Forwarding types
    /// </summary>
    public enum CallForwardingType
    {
        /// <summary>
        /// Only the Unconditional entry applies to every incoming call; each of the other four
        /// applies to one caller kind under one condition.
        /// </summary>
        Unconditional,  /// When Unconditional Forward All is activated ALL incoming calls are forwarded unconditionally
        BusyExternal,  /// When the subscriber's DN is busy, calls are forwarded to the destination number, but only if the caller is external
        BusyInternal,   /// When the subscriber's DN is busy, calls are forwarded to the destination number, but only if the caller is internal
        NoAnswerExternal, /// When the subscriber fails to answer a call, calls are forwarded to the destination number, but only if the caller is external
        NoAnswerInternal /// When the subscriber fails to answer a call, calls are forwarded to the destination number, but only if the caller is internal
    }
    #endregion

    #region Configuration Manager Enums

    /// <summary>
    /// The members take their numbers from their order, so a new PBX type has to be added at the
    /// end.
    /// </summary>
    public enum PbxType
    {
 	    OtherPbx,
	    SXPbx,
	    MX1Pbx
    }
    #endregion
}
