using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Windows;

#region SLGraph Scheduler service.

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
internal class SLGraphSchedulerClient : System.ServiceModel.ClientBase<ISLGraphScheduler>, ISLGraphScheduler {
  
  public SLGraphSchedulerClient() {
  }
  
  public SLGraphSchedulerClient(string endpointConfigurationName) : 
      base(endpointConfigurationName) {
  }
  
  public SLGraphSchedulerClient(string endpointConfigurationName, string remoteAddress) : 
      base(endpointConfigurationName, remoteAddress) {
  }
  
  public SLGraphSchedulerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
      base(endpointConfigurationName, remoteAddress) {
  }
  
  public SLGraphSchedulerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
      base(binding, remoteAddress) {
  }
  
  public bool OpenSession(out System.Guid sessionId, int secondsToDeath) {
    return base.Channel.OpenSession(out sessionId, secondsToDeath);
  }
  
  public bool CloseSession(System.Guid sessionId) {
    return base.Channel.CloseSession(sessionId);
  }
  
  public bool UpdateSessionState(System.Guid sessionId, int secondsToDeath) {
    return base.Channel.UpdateSessionState(sessionId, secondsToDeath);
  }
  
  public bool ProcessRequest(out string result, System.Guid sessionId, string obj, string request) {
    return base.Channel.ProcessRequest(out result, sessionId, obj, request);
  }
}

#endregion
