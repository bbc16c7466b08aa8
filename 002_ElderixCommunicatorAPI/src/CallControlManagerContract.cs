/*
 * Defines the data carried between client and service for call forwarding, per-DN notification
 * flags and SIP softphone setup. Each class is a WCF data contract, so only members marked
 * DataMember travel in messages. CallForwardingInfo describes a single forward rule, and callers
 * exchange lists of them. SipSettings carries both the chosen audio, video and ring devices and
 * the lists of options they can be chosen from.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Elderix.Communicator.API
{
    #region Device Call Data Contracts
    /// <summary>
    /// One forward rule, made of a condition, an on/off switch and a target number; a device's
    /// forwarding is handled as a list of these, as DeviceEventArgs.ForwardingInfo shows.
    /// </summary>
    [DataContract]
    public class CallForwardingInfo
    {
        public CallForwardingInfo()
        {
        }

        // Use to determine the type of forward A.K.A - what condition is present for this call forward to occur.
        [DataMember]
        public CallForwardingType FwdType
        {
            get;
            set;
        }

        // Use to set call sorwarding on or off
        [DataMember]
        public bool ActivateForward
        {
            get;
            set;
        }

        // Use to set the forward to DN
        [DataMember]
        public string FwdNumber
        {
            get;
            set;
        }
    }
    #endregion

    #region Device Endpoint Data Contracts
    /// <summary>
    /// Per-DN notification switches; each bool is independent and starts false on a new instance.
    /// </summary>
    [DataContract]
    public class NotificationSetting
    {
        public NotificationSetting()
        {
        }

        [DataMember]
        public string DN { get; set; }
        [DataMember]
        public bool CallPopup { get; set; }
        [DataMember]
        public bool IncomingCallWindow { get; set; }
        [DataMember]
        public bool OutgoingCallWindow { get; set; }
        [DataMember]
        public bool KnowledgeManagement { get; set; }
        [DataMember]
        public bool IncomingCallRinging { get; set; }
    }
    #endregion

    #region Sip Softphone Data Contracts

    /// <summary>
    ///  Values represent frame sizes in pixels for video
    /// </summary>
    public enum VideoBitrates
    {
        /// <summary>
        /// Each value equals the number in its member name, so (int)Bitrate512kbps yields 512.
        /// </summary>
        Bitrate64kbps = 64,
        Bitrate300kbps = 300,
        Bitrate512kbps = 512,
        Bitrate1600kbps = 1600,
        Bitrate4000kbps = 4000
    };

    [DataContract]
    public class SipSettings
    {
        public SipSettings()
        {
            // Objects built with new start at 1600; when a message is deserialized, the value
            // comes from the message instead.
            VideoBitRate = VideoBitrates.Bitrate1600kbps;
        }

        [DataMember]
        public bool UseTeleworkerForSoftPhone { get; set; }
        [DataMember]
        public string TeleworkerIpAddress { get; set; }
        [DataMember]
        public string SipSoftPhoneUsername { get; set; }
        [DataMember]
        public string SipSoftPhonePassword { get; set; }
        [DataMember]
        public bool IsSipSoftPhoneEnabled { get; set; }
        [DataMember]
        public string MicrophoneDevice { get; set; }
        [DataMember]
        public string SpeakerDevice { get; set; }
        [DataMember]
        public string AlertsDevice { get; set; }
        [DataMember]
        public string CameraDevice { get; set; }
        [DataMember]
        public VideoBitrates VideoBitRate { get; set; }
        [DataMember]
        public string Ringtone { get; set; }
        [DataMember]
        public bool UsedOnMultipleDevices { get; set; }
        [DataMember]
        public string SipSoftPhoneDn { get; set; }

        /// <summary>
        /// Outside this assembly these option lists can be read but not replaced, because their
        /// setters are internal; the serializer still fills them on receipt.
        /// </summary>
        [DataMember]
        public IList<string> MicrophoneOptions { get; internal set; }

        [DataMember]
        public IList<string> SpeakerOptions { get; internal set; }

        [DataMember]
        public IList<string> AlertOptions { get; internal set; }

        [DataMember]
        public IList<string> CameraOptions { get; internal set; }

        [DataMember]
        public IList<string> SipSoftPhoneDns { get; internal set; }
    }
    #endregion
}
