namespace SLAdsRemover.SLAdsRemoveService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SLAdsRemoveService.ISLAdsRemove")]
    public interface ISLAdsRemove {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetDevices", ReplyAction="http://tempuri.org/ISLAdsRemove/GetDevicesResponse")]
        string GetDevices(int lcid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetSignals", ReplyAction="http://tempuri.org/ISLAdsRemove/GetSignalsResponse")]
        string GetSignals(int lcid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetSettings", ReplyAction="http://tempuri.org/ISLAdsRemove/GetSettingsResponse")]
        string GetSettings();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/Browse", ReplyAction="http://tempuri.org/ISLAdsRemove/BrowseResponse")]
        string Browse(string path, string filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/SetConfig", ReplyAction="http://tempuri.org/ISLAdsRemove/SetConfigResponse")]
        bool SetConfig(string szPlayerID, string szConfig);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetConfig", ReplyAction="http://tempuri.org/ISLAdsRemove/GetConfigResponse")]
        string GetConfig(string szPlayerID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetState", ReplyAction="http://tempuri.org/ISLAdsRemove/GetStateResponse")]
        string GetState();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetError", ReplyAction="http://tempuri.org/ISLAdsRemove/GetErrorResponse")]
        string GetError(string szPlayerID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/GetPreview", ReplyAction="http://tempuri.org/ISLAdsRemove/GetPreviewResponse")]
        byte[] GetPreview(string szPlayerID, int nSourceType, ref uint nFrameIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISLAdsRemove/SetState", ReplyAction="http://tempuri.org/ISLAdsRemove/SetStateResponse")]
        bool SetState(string szPlayerID, enumSLAdsRemoverState nState);
    }
    
 
    
    [System.Runtime.Serialization.DataContractAttribute(Name="enumSLAdsRemoverState", Namespace="http://schemas.datacontract.org/2004/07/SLAdsRemoveService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum enumSLAdsRemoverState : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bypass = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Live = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Task = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 4,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SLAdsRemoveClient : System.ServiceModel.ClientBase<ISLAdsRemove>, ISLAdsRemove {

        #region Constructors
        public SLAdsRemoveClient() {
        }
        
        public SLAdsRemoveClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SLAdsRemoveClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SLAdsRemoveClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SLAdsRemoveClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        #endregion

        #region ISLAdsRemove methods
        
        public string GetDevices(int lcid) {
            return this.Channel.GetDevices(lcid);
        }
        
        public string GetSignals(int lcid) {
            return this.Channel.GetSignals(lcid);
        }
        
        public string GetSettings() {
            return this.Channel.GetSettings();
        }
        
        public string Browse(string path, string filter) {
            return this.Channel.Browse(path, filter);
        }
        
        public bool SetConfig(string szPlayerID, string szConfig) {
            return this.Channel.SetConfig(szPlayerID, szConfig);
        }
        
        public string GetConfig(string szPlayerID) {
            return this.Channel.GetConfig(szPlayerID);
        }
        
        public string GetState() {
            return this.Channel.GetState();
        }
        
        public string GetError(string szPlayerID) {
            return this.Channel.GetError(szPlayerID);
        }
        
        public byte[] GetPreview(string szPlayerID, int nSourceType, ref uint nFrameIndex) {
            return this.Channel.GetPreview(szPlayerID, nSourceType, ref nFrameIndex);
        }
        
        public bool SetState(string szPlayerID, enumSLAdsRemoverState nState) {
            return this.Channel.SetState(szPlayerID, nState);
        }
        #endregion
    }
}
