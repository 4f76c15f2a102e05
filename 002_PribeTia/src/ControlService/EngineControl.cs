using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using PribeTia.Models;

namespace PribeTia.ControlService
{
    /// <summary>
    /// The engine's side of the control service. The configuration lives in a settings file; the
    /// operations call back into the engine's own classes, which read the configuration through
    /// this same service, so calls may run concurrently.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EngineControl : EngineControlService
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(EngineConfiguration));
        private readonly object _lock = new object();
        private readonly string _settingsFile;
        private readonly Action _restartAdmin;

        public EngineControl(string settingsFile, Action restartAdmin)
        {
            _settingsFile = settingsFile;
            _restartAdmin = restartAdmin;
        }

        public EngineConfiguration GetConfiguration()
        {
            lock (_lock)
                using (var stream = File.OpenRead(_settingsFile))
                    return (EngineConfiguration)Serializer.ReadObject(stream);
        }

        public void SetConfiguration(EngineConfiguration configuration)
        {
            lock (_lock)
                using (var stream = File.Create(_settingsFile))
                    Serializer.WriteObject(stream, configuration);
        }

        /// <summary>
        /// Mono's named-pipe listener takes the next call only after this one returns, and marking
        /// the orders calls back into this service, so the change completes after the call.
        /// </summary>
        public void EnableOrderProcessing(bool enabled)
        {
            EnableOrderProcessingAsync(enabled);
        }

        /// <summary>
        /// Switching processing on first marks every order that is waiting HistoricRecord, so that
        /// orders from before the switch are not sent.
        /// </summary>
        public Task EnableOrderProcessingAsync(bool enabled)
        {
            var done = new TaskCompletionSource<bool>();
            // A thread of its own: Mono names pool threads, and the log's thread column must stay
            // a number for LogFile.
            new System.Threading.Thread(() =>
            {
                try
                {
                    ChangeOrderProcessing(enabled);
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }).Start();
            return done.Task;
        }

        private void ChangeOrderProcessing(bool enabled)
        {
            EngineConfiguration configuration = GetConfiguration();
            if (enabled && !configuration.EnableOrderProcessing)
            {
                foreach (DataRow row in WaitingOrders(configuration).Rows)
                {
                    int lensUnique = TelmeNix.DBNull.ToInt32(row["LENSUNIQUE"]);
                    Order.MarkedForPickup(lensUnique);
                    Order.SetOrderState(Order.GetStateId(lensUnique), ProcessingState.HistoricRecord, string.Empty);
                }
            }
            configuration.EnableOrderProcessing = enabled;
            SetConfiguration(configuration);
        }

        public void PauseOrderProcessing(bool pause)
        {
            EngineConfiguration configuration = GetConfiguration();
            configuration.PauseOrderProcessing = pause;
            SetConfiguration(configuration);
        }

        public void RestartAdmin()
        {
            _restartAdmin();
        }

        /// <summary>The orders of the enabled locations that have not been picked up.</summary>
        public static DataTable WaitingOrders(EngineConfiguration configuration)
        {
            string[] locations = Location.GetEnabledLocations(new FileInfo(configuration.DataDirectory + "LOCATION_STATE"));
            return Order.ListOfOrdersToProcess(locations, new FileInfo(configuration.DataDirectory + "LENS_RX_STATE"));
        }

        public Task PauseOrderProcessingAsync(bool pause) { return Task.Run(() => PauseOrderProcessing(pause)); }
        public Task SetConfigurationAsync(EngineConfiguration configuration) { return Task.Run(() => SetConfiguration(configuration)); }
        public Task<EngineConfiguration> GetConfigurationAsync() { return Task.Run(() => GetConfiguration()); }
        public Task RestartAdminAsync() { return Task.Run(() => RestartAdmin()); }
    }
}
