using System.Collections.Generic;
using System.ServiceModel;

namespace Elderix.Communicator.API
{
    [ServiceContract]
    public interface IConfigurationManager
    {
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        PbxType GetPbxType();

        /// <summary>
        /// gets the list of language supported by UCA service
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        IList<string> GetLanguageList();

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        string GetCurrentLanguage();

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void SetCurrentLanguage(string lang);

        /// <summary>
        /// The hot-key is only used with 'Inline Text' feature.
        /// When hotkeys are enabled, 'Inline Text' digits will not be dialed automatically.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void ConfigureClickToCall(bool enabled, string KeyCode);

        /// <summary>
        /// Returns the click-to-call setting as a single string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        string GetConfigureClickToCall();
    }
}
