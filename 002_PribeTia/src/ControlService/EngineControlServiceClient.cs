namespace PribeTia.ControlService
{
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]

    public class EngineControlServiceClient : System.ServiceModel.ClientBase<PribeTia.ControlService.EngineControlService>, PribeTia.ControlService.EngineControlService
    {
        /// <summary>
        /// Uses a fixed local named-pipe endpoint with a default binding instead of app.config.
        /// Callers dispose the client after each call.
        /// </summary>
        public static EngineControlServiceClient Create() {
            var endpointAddress = new System.ServiceModel.EndpointAddress("net.pipe://localhost/PribeTia/ControlService/");
            System.ServiceModel.NetNamedPipeBinding binding = new System.ServiceModel.NetNamedPipeBinding();

            return new EngineControlServiceClient(binding, endpointAddress);
        }

        public EngineControlServiceClient()
        {
        }

        public EngineControlServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public EngineControlServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public EngineControlServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public EngineControlServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public void EnableOrderProcessing(bool enabled)
        {
            base.Channel.EnableOrderProcessing(enabled);
        }

        public System.Threading.Tasks.Task EnableOrderProcessingAsync(bool enabled)
        {
            return base.Channel.EnableOrderProcessingAsync(enabled);
        }

        public void PauseOrderProcessing(bool pause)
        {
            base.Channel.PauseOrderProcessing(pause);
        }

        public System.Threading.Tasks.Task PauseOrderProcessingAsync(bool pause)
        {
            return base.Channel.PauseOrderProcessingAsync(pause);
        }

        public void SetConfiguration(PribeTia.ControlService.EngineConfiguration configuration)
        {
            base.Channel.SetConfiguration(configuration);
        }

        public System.Threading.Tasks.Task SetConfigurationAsync(PribeTia.ControlService.EngineConfiguration configuration)
        {
            return base.Channel.SetConfigurationAsync(configuration);
        }

        /// <summary>
        /// A synchronous WCF call. It throws CommunicationException when the control service is not
        /// listening on the pipe.
        /// </summary>
        public PribeTia.ControlService.EngineConfiguration GetConfiguration()
        {
            return base.Channel.GetConfiguration();
        }

        public System.Threading.Tasks.Task<PribeTia.ControlService.EngineConfiguration> GetConfigurationAsync()
        {
            return base.Channel.GetConfigurationAsync();
        }

        public void RestartAdmin()
        {
            base.Channel.RestartAdmin();
        }

        public System.Threading.Tasks.Task RestartAdminAsync()
        {
            return base.Channel.RestartAdminAsync();
        }
    }
}
