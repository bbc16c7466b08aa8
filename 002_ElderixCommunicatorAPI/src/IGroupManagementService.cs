/*
 * Declares the WCF contract for creating and removing contact groups and for changing their
 * membership by contact id.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Elderix.Communicator.API
{
    [ServiceContract]
    public interface IGroupManagementService
    {
        /// <summary>
        /// Returns a string for the new group, while the other operations take group ids as
        /// strings.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        string AddContactGroup(string groupName);

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void RemoveContactGroup(IList<string> contactGroupIds);

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void AddMembers(string groupId, IList<string> contactIds);

        [OperationContract]
        [FaultContract(typeof(ServiceError))]
        void RemoveMembers(string groupId, IList<string> contactIds);
    }
}
