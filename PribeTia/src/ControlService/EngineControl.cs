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
        /// The marking of the waiting orders that the last switch-on started; the engine sends
        /// nothing until it has completed.
        /// </summary>
        public Task Marking { get; private set; } = Task.FromResult(true);

        public void EnableOrderProcessing(bool enabled)
        {
            EnableOrderProcessingAsync(enabled);
        }

        /// <summary>
        /// Switching processing on first marks every order that is waiting HistoricRecord, so that
        /// orders from before the switch are not sent. The setting changes at once; the marking
        /// completes after the call.
        /// </summary>
        public Task EnableOrderProcessingAsync(bool enabled)
        {
            EngineConfiguration configuration = GetConfiguration();
            if (enabled && !configuration.EnableOrderProcessing)
                Marking = MarkWaitingOrders(configuration);
            configuration.EnableOrderProcessing = enabled;
            SetConfiguration(configuration);
            return Marking;
        }

        private Task MarkWaitingOrders(EngineConfiguration configuration)
        {
            var done = new TaskCompletionSource<bool>();
            // A thread of its own: the marking calls back into this service, whose Mono named-pipe
            // listener takes the next call only after this one returns; and Mono names pool
            // threads, while the log's thread column must stay a number for LogFile.
            new System.Threading.Thread(() =>
            {
                try
                {
                    foreach (DataRow row in WaitingOrders(configuration).Rows)
                    {
                        int lensUnique = TelmeNix.DBNull.ToInt32(row["LENSUNIQUE"]);
                        Order.MarkedForPickup(lensUnique);
                        Order.SetOrderState(Order.GetStateId(lensUnique), ProcessingState.HistoricRecord, string.Empty);
                    }
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    // Unmarked orders must not be sent, so processing goes off again.
                    EngineConfiguration current = GetConfiguration();
                    current.EnableOrderProcessing = false;
                    SetConfiguration(current);
                    done.SetException(ex);
                }
            }).Start();
            return done.Task;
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
            string[] locations = Location.GetEnabledLocations(new FileInfo(Path.Combine(configuration.DataDirectory, "LOCATION_STATE")));
            return Order.ListOfOrdersToProcess(locations, new FileInfo(Path.Combine(configuration.DataDirectory, "LENS_RX_STATE")));
        }

        public Task PauseOrderProcessingAsync(bool pause) { return Task.Run(() => PauseOrderProcessing(pause)); }
        public Task SetConfigurationAsync(EngineConfiguration configuration) { return Task.Run(() => SetConfiguration(configuration)); }
        public Task<EngineConfiguration> GetConfigurationAsync() { return Task.Run(() => GetConfiguration()); }
        public Task RestartAdminAsync() { return Task.Run(() => RestartAdmin()); }
    }
}
