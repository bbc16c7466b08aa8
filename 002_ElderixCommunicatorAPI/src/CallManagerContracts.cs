/*
 * Describes one entry of the call log as a WCF data contract, along with the enum that classifies
 * it. CallEntry groups the caller's identity, free-text subject and notes, log data such as type,
 * date and id, and recording and duration fields. Outside code only reads these entries, because
 * only this assembly can construct one.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Elderix.Communicator.API
{
    #region Call Types
    [DataContract]
    public class CallEntry
    {
        /// <summary>
        /// The internal constructor keeps callers from creating entries; they receive them from the
        /// service.
        /// </summary>
        internal CallEntry() { }

        #region User information
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Number { get; set; }
        #endregion

        #region Custom call information
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string Notes { get; set; }
        #endregion

        #region Call logs
        [DataMember]
        public CallType Type { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// Denotes priority bell incoming call.
        /// </summary>
        /// <remarks>Not applicable to outgoing calls.</remarks>
        [DataMember]
        public bool IsHighPriority { get; set; }
        #endregion

        #region Reserved
        [DataMember]
        public string Recording { get; set; }
        [DataMember]
        public TimeSpan RecordingLength { get; set; }
        [DataMember]
        public TimeSpan Duration { get; set; }
        #endregion

        [DataMember]
        public string Extension { get; set; }
    }

    /// <summary>
    /// Incoming is value 0, so a CallEntry whose Type was never set reads as Incoming, not
    /// Unspecified.
    /// </summary>
    public enum CallType
    {
        [EnumMember]
        Incoming,
        [EnumMember]
        Outgoing,
        [EnumMember]
        Missed,
        [EnumMember]
        Unspecified
    }
    #endregion

}
