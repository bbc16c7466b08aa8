using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Elderix.Communicator.API
{
    [ServiceContract]
    public interface ICallControl
    {
        /// <summary>
        /// This call sets the default format text to be used when placing calls to the external numbers.
        /// </summary>
        /// <param name="inlineText">Set this to "" to not display inline text</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetInlineText(string inlineText);

        /// <summary>
        /// This method returns the list of Devices Endpoints associated with the currently logged on UCA user.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<DeviceEndpoint> GetEndpoints();

        /// <summary>
        /// Returns the first entry of the "Call History". 
        /// Clients can run through the Call History by calling GetCallHistoryFirstEntry() followed by multiple calls to GetCallHistoryNextEntry().
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        CallEntry GetCallHistoryFirstEntry();

        /// <summary>
        /// Returns subsequent entries of the "Call History", after GetCallHistoryFirstEntry() has been called first.
        /// Returns NULL when there are no more entries.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        CallEntry GetCallHistoryNextEntry();

        /// <summary>
        /// The last 5 call logs of each type.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<CallEntry> GetLast5DialedNumbers();

        /// <summary>
        /// The 5 most frequent dialed numbers, which are resolved with their contact information from the corporate directory.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<CallEntry> Get5MostFrequentlyDialedNumbers();

        /// <summary>
        /// A list of active calls in UC client.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<DeviceCall> GetActiveCalls();

        /// <summary>
        /// Show the call window in UC Client for the specific call id.
        /// </summary>
        /// <param name="callID">The call id.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void ShowCallWindow(string callID);

        /// <summary>
        /// Unlike Call, this places the call on the endpoint passed in, not on the active device.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void CallOnDevice(DeviceEndpoint deviceEndpoint, string number);
        
        /// <summary>
        /// Places a call on the current device endpoint.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="number">The the number to call.</param>
        /// <param name="translationRequired">True if the number to call needs to be translated to string form before check with ACM Services(Contact Centre) for screen pop or not. If the number does not need to be translated, it can be set to False.</param>
        /// <returns>Information of the device endpoint on which the call was placed.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        DeviceEndpoint Call(string number, bool translationRequired = true);

        /// <summary>
        /// Places the current device endpoint On Hold.  Device is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">Information of the device endpoint to place/resume the call on.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void HoldUnhold(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Answers a call on the current device endpoint where the destination number is the phone number of the device endpoint.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">Information of the device endpoint to answer the call on.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void Answer(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Ends a call on the current device endpoint where the destination number is the phone number of the device endpoint.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">Information of the device endpoint to end the call on.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void Hangup(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Perform a transfer on the current device endpoint.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">Information of the device endpoint on which to perform the transfer.</param>
        /// <param name="destination">Desitnation phone number.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void Transfer(DeviceEndpoint deviceEndpoint, string destination);

        /// <summary>
        /// Tells the Auto-Answer state of the current device.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">The information of the device endpoint to set to Auto Answer.</param>
        /// <returns>True if Auto-Answer is set to On or False if set to Off.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        bool GetAutoAnswer(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Turns on or off the Auto-Answer.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">The information of the device to turn on/off auto answer.</param>
        /// <param name="enabled">Set Enabled to true to turn on Auto-Answer, Set to False to turn off Auto-Answer.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetAutoAnswer(DeviceEndpoint deviceEndpoint, bool enabled);

        /// <summary>
        /// Tells the current Do Not Disturb state of the current device.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">Information of the device endpoint on the current device.</param>
        /// <returns>True if Do Not Disturb is set to On or False if set to Off.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        bool GetDoNotDisturb(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Turns on or off the Do Not Disturb.  Device chosen is defined by Set Active Device.
        /// </summary>
        /// <param name="deviceEndpoint">The information of the device endpoint the call is on.</param>
        /// <param name="enabled">Set Enabled to true to turn on Do Not Disturb, Set to False to turn off Do Not Disturb.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetDoNotDisturb(DeviceEndpoint deviceEndpoint, bool enabled);

        /// <summary>
        /// Sets forwarding on or off.
        /// </summary>
        /// <remarks>
        /// Forwarding may be set for unconditional forwarding and for three conditional forwards:
        /// busy internal, busy external and no answer external, no answer internal.
        /// 
        /// You MUST pass all required call forwards even if you are only changing one of them.
        /// </remarks>
        /// <param name="deviceEndpoint"></param>
        /// <param name="callFwdInfoList">Each item in callFwdInfoList represents a call forward. Multiple items may be provided.</param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetForwarding(DeviceEndpoint deviceEndpoint, IList<CallForwardingInfo> callFwdInfoList);

        /// <summary>
        /// This call gets the current call forwarding settings.
        /// </summary>
        /// <remarks>
        /// Forwarding may be set for unconditional forwarding and for three conditional forwards:
        /// busy internal, busy external and no answer external, no answer internal.
        /// </remarks>
        /// <param name="fromDevice"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<CallForwardingInfo> GetForwarding(DeviceEndpoint fromDevice);

        /// <summary>
        /// Important: It will only make changes when the ActiveDevice is changed to a different one.
        /// </summary>
        /// <param name="deviceEndpoint"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetActiveDevice(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Gets the currently active Device.
        /// </summary>
        /// <returns>The DeviceEndpoint of the Active Device.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        DeviceEndpoint GetActiveDevice();

        #region Sip Softphone

        /// <summary>
        /// The device option lists come only from this call, so read the settings here before
        /// changing a device.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        SipSettings GetSipSoftphoneSettings();

        /// <summary>
        /// Apply user sip settings.
        /// This will fire "UCAEventNames.SoftphoneSettingsChanged" event to indicate application sip settings.
        /// </summary>
        /// <param name="sipSettings"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetSipSoftphoneSettings(SipSettings sipSettings);

        /// <summary>
        /// The ID passed in is expected to be one of the entries in SipSoftPhoneDns.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void ActivateSipSoftphone(string sipSoftphoneDn);

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void DeactivateSipSoftphone();
        #endregion

        #region Device Call Status and Settings

        /// <summary>
        /// The result can be any value of DeviceCallStates, including Unknown.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        DeviceCallStates GetCurrentCallState(DeviceEndpoint deviceEndpoint);

        /// <summary>
        /// Should prompt to edit outbound numbers.
        /// </summary>
        /// <returns>boolean indicates the flag to control whether show dialog to manage phone numbers before data is submitted to the telephony server.</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        bool GetPromptToEditOutboundNumbers();

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetPromptToEditOutboundNumbers(bool prompt);

        /// <summary>
        /// Empties the cache whose size CachedOutboundDialedNumbersCount reports.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void ClearCachedOutboundDialedNumbers();

        /// <summary>
        /// Gets the count of cached outbound dailed numbers.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        int CachedOutboundDialedNumbersCount();

        /// <summary>
        /// The PIN is sent as plain text in the request.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void HotDeskIn(string userDn, string pin, string baseDn);

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void HotDeskOut(string userDn, string baseDn);

       /// <summary>
        /// Gets access code that used to preceed the dialed digits.
        /// </summary>
        /// <remarks>
        /// Return an access code that will be inserted before the digits that are dialed by the user.
        /// For example an access code of "*8" can be returned for an environment (such as OfficeLinx) where all calls must go to prog. key "*8" at the switch.
        /// The prog key will then be followed by digits that were dialed by the user (e.g. "60" resulting in a dial string of "*860")
        /// </remarks>

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        string GetDialPrefix();

        /// <summary>
        /// Returns the extension length as a plain number of digits.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        int GetExtensionLength();

        /// <summary>
        /// Reports whether the SIP softphone is connected.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        bool IsSIPSoftphoneConnected();

        #endregion

        #region Missed call count
        /// <summary>
        /// This call gets missed call count from server.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        int GetMissedCallCount();

        /// <summary>
        /// This call notifies user has seen the missed calls and the missed call count would be cleared.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void AcknowledgeMissedCalls();
        #endregion

        /// <summary>
        /// Show/hide the trait icon from system tray while UC Client is in minimized state.
        /// </summary>
        /// <param name="IsShow">True implies trait icon is shown in system tray.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void ShowTrayBarIcon(bool IsShow);
    }
}
