/*
 * WCF contract for sessions keyed by a string id: open, refresh and close a session, and process
 * requests within one; each operation returns a bool.
 */
using System.ServiceModel;


namespace SLGraphWrapper
{
    [ServiceContract]
    public interface ISLGraphWrapper
    {
        [OperationContract]
        bool OpenSession(string sessionId, int secondsToDeath);

        [OperationContract]
        bool CloseSession(string sessionId);

        [OperationContract]
        bool UpdateSessionState(string sessionId, int secondsToDeath);

        [OperationContract]
        bool ProcessRequest(string sessionId, string obj, string request, out string result);
    }
}
