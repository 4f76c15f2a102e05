/*
 * Records exceptions as text files under a LoggedExceptions folder next to the application. Send
 * and TrySend always use the Email medium with type SystemException. LogException with Email calls
 * itself again with Disk, so either medium ends in a disk write. The body lists the exception and
 * each inner exception with type, message and stack trace, then any extra information, nested to
 * any depth. Disk errors are swallowed, and TrySendException reports any other failure as false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using TelmeNix;
using Newtonsoft.Json;
using System.Net;
using System.Diagnostics;

namespace PribeTia.Exceptions
{
    public static class Logging
    {
        #region Enumerations
        /// <summary>
        /// The values are distinct bits, so types can be combined, with Undefined as the empty set.
        /// </summary>
        [Flags()]
        public enum ExceptionType
        {
            Undefined = 0,
            DebugException = 1,
            LoggingException = 2,
            SystemException = 4,
            WebException = 8,
        }

        public enum LogExceptionMedia
        {
            Unknown = -1,
            Undefined = 0,
            Email,
            Disk
        }
        #endregion Enumerations


        #region Methods
        /// <summary>
        /// Returns false instead of throwing whenever SendException fails.
        /// </summary>
        public static bool TrySendException(Exception caughtException)
        {
            bool handled = false;
            try
            {
                SendException(caughtException);
                handled = true;
            }
            catch { }
            return handled;
        }
        public static bool TrySendException(Exception caughtException, IDictionary<string, object> additionalInfo)
        {
            bool handled = false;
            try
            {
                SendException(caughtException, additionalInfo);
                handled = true;
            }
            catch { }
            return handled;
        }

        public static void SendException(Exception caughtException)
        {
            SendException(caughtException, new Dictionary<string, object>());
        }
        public static void SendException(Exception caughtException, IDictionary<string, object> additionalInfo)
        {
            LogException(caughtException, additionalInfo, LogExceptionMedia.Email, ExceptionType.SystemException);
        }

        public static void LogException(Exception caughtException, LogExceptionMedia media, ExceptionType type)
        {
            LogException(caughtException, new Dictionary<string, object>(), media, type);
        }
        /// <summary>
        /// Adds the machine name to the caller's dictionary itself, unless the key is already
        /// present. A null dictionary is replaced by a new one.
        /// </summary>
        public static void LogException(Exception caughtException, IDictionary<string, object> additionalInfo, LogExceptionMedia media, ExceptionType type)
        {
            additionalInfo = additionalInfo ?? new Dictionary<string, object>();
            if (!additionalInfo.ContainsKey("Environment.MachineName"))
                additionalInfo.Add("Environment.MachineName", Environment.MachineName);

            switch (media)
            {
                case LogExceptionMedia.Email:
                    // Email is written the same way as Disk.
                    LogException(caughtException, additionalInfo, LogExceptionMedia.Disk, type);
                    break;

                case LogExceptionMedia.Disk:
                    try
                    {
                        DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @"LoggedExceptions\");
                        if (!dir.Exists)
                            dir.Create();

                        // The name is a UTC stamp in yyyyMMdd-HHmmss form followed by the
                        // exception's hash code. Two logs of the same exception in the same second
                        // use the same file name.
                        string fileName = string.Format("{0:yyyyMMdd-HHmmss}-{1}.txt", DateTime.UtcNow, caughtException.GetHashCode());
                        System.IO.FileInfo file = new System.IO.FileInfo(dir.FullName + fileName);

                        using (StreamWriter writer = new StreamWriter(file.FullName))
                        {
                            writer.Write(GetExceptionBody(caughtException, additionalInfo));
                        }
                    }
                    catch { }
                    break;
            }
        }

        public static StringBuilder GetExceptionBody(Exception ex, IDictionary<string, object> additionalInfo)
        {
            additionalInfo = additionalInfo ?? new Dictionary<string, object>();

            StringBuilder body = new StringBuilder(1024);

            // Walks the InnerException chain from the outer exception inward. Only the first block
            // gets the "Exception" header, and each later one gets "Inner Exception".
            for (Exception thisException = ex; thisException != null; thisException = thisException.InnerException)
            {
                if (thisException == ex)
                {
                    body.AppendLine("============= Exception =============");
                }
                else
                {
                    body.AppendLine();
                    body.AppendLine("========== Inner Exception ==========");
                }
                body.AppendLine("* Type:");
                body.AppendLine(thisException.GetType().FullName);
                body.AppendLine();
                body.AppendLine("* Message:");
                body.AppendLine(thisException.Message);
                body.AppendLine();
                // A stack trace that is null or only whitespace is left out, as for an exception
                // that was never thrown.
                if (!string.IsNullOrWhiteSpace((thisException.StackTrace ?? string.Empty).Trim()))
                {
                    body.AppendLine("* Stack Trace:");
                    body.AppendLine(thisException.StackTrace);
                }
            }

            if (additionalInfo.Count > 0)
            {
                body.AppendLine();
                body.AppendLine("======= Additional Information =======");
                AppendAdditionalInfoBody(body, additionalInfo, 0);
            }

            return body;
        }

        /// <summary>
        /// A nested dictionary gets a "### key ###" heading and one more tab of indent. A string
        /// sequence is joined with ", ". Anything else is written as JSON. A plain string is not an
        /// IEnumerable&lt;string&gt;, so machine name "HOST" is written as *
        /// Environment.MachineName: "HOST" with quotes.
        /// </summary>
        private static void AppendAdditionalInfoBody(StringBuilder body, IDictionary<string, object> additionalInfo, int indentLevel)
        {
            string indentBuilder = new string('\t', indentLevel);

            foreach (var info in additionalInfo)
            {
                if (info.Value is IDictionary<string, object>)
                {
                    body.AppendLine();
                    body.AppendLine(string.Format("{0}### {1} ###", indentBuilder, info.Key));
                    AppendAdditionalInfoBody(body, (IDictionary<string, object>)info.Value, indentLevel + 1);
                }
                else if (info.Value is IEnumerable<string>)
                {
                    body.AppendLine();
                    body.AppendLine(string.Format("{0}### {1} ###", indentBuilder, info.Key));
                    body.AppendLine(string.Format("{0}\t* {1}", indentBuilder, string.Join(", ", (IEnumerable<string>)info.Value)));
                }
                else
                {
                    // Reference loops are skipped so that object graphs with back-references can
                    // still be written.
                    body.AppendLine(string.Format("* {0}: {1}", info.Key, JsonConvert.SerializeObject(info.Value, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore })));
                }
            }
        }
        #endregion Methods
    }
}
