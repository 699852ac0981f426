using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ISLGraphScheduler")]
internal interface ISLGraphScheduler {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLGraphScheduler/OpenSession", ReplyAction="http://tempuri.org/ISLGraphScheduler/OpenSessionResponse")]
    bool OpenSession(out System.Guid sessionId, int secondsToDeath);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLGraphScheduler/CloseSession", ReplyAction="http://tempuri.org/ISLGraphScheduler/CloseSessionResponse")]
    bool CloseSession(System.Guid sessionId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLGraphScheduler/UpdateSessionState", ReplyAction="http://tempuri.org/ISLGraphScheduler/UpdateSessionStateResponse")]
    bool UpdateSessionState(System.Guid sessionId, int secondsToDeath);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLGraphScheduler/ProcessRequest", ReplyAction="http://tempuri.org/ISLGraphScheduler/ProcessRequestResponse")]
    bool ProcessRequest(out string result, System.Guid sessionId, string obj, string request);
}
