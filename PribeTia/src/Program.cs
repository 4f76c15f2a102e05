/*
 * Starts the engine and keeps it running. It configures log4net and builds the control service
 * over EngineConfiguration.xml next to the executable, then opens that service on a named pipe and
 * starts the admin web server. It then polls for orders until Ctrl+C or process exit. Each pass
 * rereads the configuration through the control service, so changes saved through the pipe or the
 * admin site take effect on the next pass without a restart. On stop, the admin server is stopped
 * before the service host is closed.
 */
using System;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Threading;
using PribeTia.ControlService;
using PribeTia.Exceptions;
using PribeTia.Models;

namespace PribeTia
{
    /// <summary>
    /// The engine: hosts the control service, serves the admin site and polls for new orders.
    /// Usage: PribeTia.exe [admin site folder]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Ctrl+C and process exit both set this event, and the poll loop waits on it for up to
        /// five seconds between passes. A stop therefore ends the wait at once instead of after the
        /// full interval.
        /// </summary>
        private static readonly ManualResetEvent Stopping = new ManualResetEvent(false);

        public static void Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            // Without an argument, the site folder is resolved four levels up from the
            // executable's folder.
            string siteDirectory = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../PribeTia.Admin/src");
            EngineControl control = Control(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EngineConfiguration.xml"), siteDirectory);
            ServiceHost host = Host(control);
            // The admin site starts with the configuration saved at this moment. Later changes to
            // its port or address setting reach it only through RestartAdmin, which rereads the
            // file.
            StartAdmin(siteDirectory, control.GetConfiguration());

            // Setting Cancel keeps the process alive after Ctrl+C, so the loop can end and the web
            // server and host are shut down below.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Stopping.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Stopping.Set();
            do
            {
                try
                {
                    EngineConfiguration configuration = control.GetConfiguration();
                    // Marking starts as a completed task, so the first pass is not held back. A
                    // marking that failed also counts as completed, but its failure handler has
                    // already switched EnableOrderProcessing off, so the first condition stops the
                    // pass.
                    if (configuration.EnableOrderProcessing && !configuration.PauseOrderProcessing && control.Marking.IsCompleted)
                        ProcessWaitingOrders(configuration);
                }
                catch (Exception ex)
                {
                    // An error in one pass is logged, and the loop goes on to the next pass after
                    // the usual wait.
                    Logging.TrySendException(ex);
                }
            }
            while (!Stopping.WaitOne(TimeSpan.FromSeconds(5)));

            AdminHost.WebServer.Stop();
            host.Close();
        }

        /// <summary>The control service, whose RestartAdmin serves the site again with the saved settings.</summary>
        public static EngineControl Control(string settingsFile, string siteDirectory)
        {
            // The variable has to be assigned before the lambda can capture it. The lambda runs
            // only when RestartAdmin is called, after this method has returned, so by then control
            // holds the instance.
            EngineControl control = null;
            control = new EngineControl(settingsFile, () =>
            {
                AdminHost.WebServer.Stop();
                // The configuration is reread here so that a changed port or address setting
                // applies on restart.
                StartAdmin(siteDirectory, control.GetConfiguration());
            });
            return control;
        }

        public static ServiceHost Host(EngineControl control)
        {
            // Passing an existing instance to ServiceHost requires the service to be
            // InstanceContextMode.Single, as EngineControl is declared.
            var host = new ServiceHost(control);
            var binding = new NetNamedPipeBinding();
            binding.TransferMode = TransferMode.Streamed;
            host.AddServiceEndpoint(typeof(EngineControlService), binding, "net.pipe://localhost/PribeTia/ControlService/");
            host.Open();
            return host;
        }

        public static void StartAdmin(string siteDirectory, EngineConfiguration configuration)
        {
            AdminHost.WebServer.Start(siteDirectory, configuration.AdminPortNumber, configuration.AllowNonLocalAdminRequests);
            Methods.Utils.WriteToConsole(true, string.Format("Admin site on http://127.0.0.1:{0}/", configuration.AdminPortNumber));
        }

        public static void ProcessWaitingOrders(EngineConfiguration configuration)
        {
            foreach (DataRow row in EngineControl.WaitingOrders(configuration).Rows)
            {
                // Each order is marked for pickup before ProcessOrder runs. BILLUNIQUE alone is
                // read as a nullable int, while the other keys are read as int.
                int lensUnique = TelmeNix.DBNull.ToInt32(row["LENSUNIQUE"]);
                Order.MarkedForPickup(lensUnique);
                Order.ProcessOrder(Order.GetStateId(lensUnique), TelmeNix.DBNull.ToNullableInt32(row["BILLUNIQUE"]), lensUnique,
                    TelmeNix.DBNull.ToInt32(row["PATUNIQUE"]), TelmeNix.DBNull.ToInt32(row["JOBUNIQUE"]));
            }
        }
    }
}
