/*
 * A WCF client proxy for the engine's control service, reached over a local named pipe. Callers
 * such as ApiConnector and DbConfiguration get a client from Create, make one call, and dispose
 * it. Each synchronous operation is wrapped in Retry, which repeats the call when the pipe
 * connection is reset. The Async variants go straight to the channel and get no retry.
 */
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
            binding.TransferMode = System.ServiceModel.TransferMode.Streamed;

            return new EngineControlServiceClient(binding, endpointAddress);
        }

        /// <summary>
        /// Unlike Create, this constructor takes its endpoint and binding from the application's
        /// configuration file.
        /// </summary>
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

        /// <summary>
        /// Mono's named-pipe listener resets a connection that arrives while it replaces its pipe
        /// instance, before the call is read, so such a call is made again.
        /// </summary>
        private static T Retry<T>(System.Func<T> call)
        {
            // The loop has no bound of its own, and the exception filter ends it. An IOException
            // on attempts 1 to 9 is swallowed, while the tenth propagates because attempt < 10 is
            // then false. Any other exception type propagates on its first throw.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return call();
                }
                catch (System.IO.IOException) when (attempt < 10)
                {
                    // The wait grows linearly: 20 ms after attempt 1, 40 ms after attempt 2, and
                    // so on up to 180 ms after attempt 9. That is 900 ms of waiting in all before
                    // the final try.
                    System.Threading.Thread.Sleep(20 * attempt);
                }
            }
        }

        public void EnableOrderProcessing(bool enabled)
        {
            // The lambda returns a dummy 0 so that a void operation fits Retry's Func<T>. The
            // value is discarded.
            Retry(() => { base.Channel.EnableOrderProcessing(enabled); return 0; });
        }

        public System.Threading.Tasks.Task EnableOrderProcessingAsync(bool enabled)
        {
            // This bypasses Retry, so a reset connection reaches the caller on the first failure.
            return base.Channel.EnableOrderProcessingAsync(enabled);
        }

        public void PauseOrderProcessing(bool pause)
        {
            Retry(() => { base.Channel.PauseOrderProcessing(pause); return 0; });
        }

        public System.Threading.Tasks.Task PauseOrderProcessingAsync(bool pause)
        {
            return base.Channel.PauseOrderProcessingAsync(pause);
        }

        public void SetConfiguration(PribeTia.ControlService.EngineConfiguration configuration)
        {
            // Retry repeats the whole call, so after an IOException the same configuration object
            // is sent again.
            Retry(() => { base.Channel.SetConfiguration(configuration); return 0; });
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
            return Retry(() => base.Channel.GetConfiguration());
        }

        public System.Threading.Tasks.Task<PribeTia.ControlService.EngineConfiguration> GetConfigurationAsync()
        {
            return base.Channel.GetConfigurationAsync();
        }

        public void RestartAdmin()
        {
            Retry(() => { base.Channel.RestartAdmin(); return 0; });
        }

        public System.Threading.Tasks.Task RestartAdminAsync()
        {
            return base.Channel.RestartAdminAsync();
        }
    }
}
