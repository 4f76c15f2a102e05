/*
 * Sends messages both to a log4net logger named after this class and to the console through
 * Utils.WriteToConsole. Debug messages go to log4net only when the engine configuration enables
 * it, and that is checked on each call.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using SysaRio.Api.ServiceModel.Channels;

namespace PribeTia
{
    class BasicValidationException : Exception
    {
        public System.Collections.Generic.IEnumerable<string> Details { get; set; }
    }

    public class Log4Net
    {
        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void LogError(string error)
        {
            Logger.Error(error);
            Methods.Utils.WriteToConsole(false, error);
        }

        public static void LogInfo(string s)
        {
            Logger.Info(s);
            Methods.Utils.WriteToConsole(true, s);
        }

        /// <summary>
        /// The configuration is fetched from the control service on every debug call. The console
        /// copy is written whether or not the flag is set.
        /// </summary>
        public static void LogDebug(string s)
        {
            //Is the debug flag on?
            using (var c = ControlService.EngineControlServiceClient.Create())
            {
                ControlService.EngineConfiguration conf = c.GetConfiguration();
                if (conf.Log4NetDebug)
                {
                    Logger.Debug(s);
                }
            }
            Methods.Utils.WriteToConsole(true, s);
        }
    }
}
