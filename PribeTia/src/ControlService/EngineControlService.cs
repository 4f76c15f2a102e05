namespace PribeTia.ControlService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="net.pipe://PribeTia/ControlService/", ConfigurationName="ControlService.EngineControlService")]
    public interface EngineControlService {
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/EnableOrderProcessing", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/EnableOrderProcessingResp" +
            "onse")]
        void EnableOrderProcessing(bool enabled);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/EnableOrderProcessing", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/EnableOrderProcessingResp" +
            "onse")]
        System.Threading.Tasks.Task EnableOrderProcessingAsync(bool enabled);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/PauseOrderProcessing", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/PauseOrderProcessingResp" +
            "onse")]
        void PauseOrderProcessing(bool pause);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/PauseOrderProcessing", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/PauseOrderProcessingResp" +
            "onse")]
        System.Threading.Tasks.Task PauseOrderProcessingAsync(bool pause);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/SetConfiguration", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/SetConfigurationResp" +
            "onse")]
        void SetConfiguration(PribeTia.ControlService.EngineConfiguration configuration);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/SetConfiguration", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/SetConfigurationResp" +
            "onse")]
        System.Threading.Tasks.Task SetConfigurationAsync(PribeTia.ControlService.EngineConfiguration configuration);
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/GetConfiguration", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/GetConfigurationRes" +
            "ponse")]
        PribeTia.ControlService.EngineConfiguration GetConfiguration();
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/GetConfiguration", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/GetConfigurationRes" +
            "ponse")]
        System.Threading.Tasks.Task<PribeTia.ControlService.EngineConfiguration> GetConfigurationAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/RestartAdmin", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/RestartAdminResp" +
            "onse")]
        void RestartAdmin();
        
        [System.ServiceModel.OperationContractAttribute(Action="net.pipe://PribeTia/ControlService/EngineControlService/RestartAdmin", ReplyAction="net.pipe://PribeTia/ControlService/EngineControlService/RestartAdminResp" +
            "onse")]
        System.Threading.Tasks.Task RestartAdminAsync();
    }
}
