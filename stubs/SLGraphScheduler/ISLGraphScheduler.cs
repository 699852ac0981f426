// Stand-in for the SLGraphScheduler service (not in the repository): the service side of the
// ISLGraphScheduler contract that 016_SLGraphClient calls (same names, actions and parameters).
using System;
using System.ServiceModel;

namespace SLGraphScheduler
{
    [ServiceContract(ConfigurationName = "ISLGraphScheduler")]
    public interface ISLGraphScheduler
    {
        [OperationContract(Action = "http://tempuri.org/ISLGraphScheduler/OpenSession", ReplyAction = "http://tempuri.org/ISLGraphScheduler/OpenSessionResponse")]
        bool OpenSession(out Guid sessionId, int secondsToDeath);

        [OperationContract(Action = "http://tempuri.org/ISLGraphScheduler/CloseSession", ReplyAction = "http://tempuri.org/ISLGraphScheduler/CloseSessionResponse")]
        bool CloseSession(Guid sessionId);

        [OperationContract(Action = "http://tempuri.org/ISLGraphScheduler/UpdateSessionState", ReplyAction = "http://tempuri.org/ISLGraphScheduler/UpdateSessionStateResponse")]
        bool UpdateSessionState(Guid sessionId, int secondsToDeath);

        [OperationContract(Action = "http://tempuri.org/ISLGraphScheduler/ProcessRequest", ReplyAction = "http://tempuri.org/ISLGraphScheduler/ProcessRequestResponse")]
        bool ProcessRequest(out string result, Guid sessionId, string obj, string request);
    }
}
