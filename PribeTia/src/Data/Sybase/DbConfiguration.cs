/*
 * Builds the database connection strings from the engine configuration. One Advantage string is
 * built from the engine's data directory. The ODBC strings are built from a DSN name and its "
 * DBF" variant. A free-table string points at a directory read from that DSN's registry entry.
 * Each property fetches the configuration from the control service again. The directory alone is
 * cached, behind a lock.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using TelmeNix;
using Advantage.Data.Provider;
using System.Text.RegularExpressions;
using PribeTia.Exceptions;

namespace PribeTia.Data.Sybase
{
    public static class DbConfiguration
    {
        private static object InitLock = new object();

        /// <summary>
        /// {0} takes the data directory, and the server type is remote.
        /// </summary>
        private const string FormatBaseConnectionString = "Data Source={0};ServerType=Remote;";
        /// <summary>
        /// The same form, with CDX free tables.
        /// </summary>
        private const string FormatFreeTableConnectionString = "Data Source={0};ServerType=Remote;TableType=ADS_CDX;";

        private static System.IO.DirectoryInfo _compulinkDirectory = null;

        private static ControlService.EngineConfiguration EngineConfiguration
        {
            get
            {
                ControlService.EngineConfiguration ret = null;
                using (var c = ControlService.EngineControlServiceClient.Create())
                {
                    ret = c.GetConfiguration();
                }
                return ret;
            }
        }
        public static string PribeTiaConnectionString
        {
            get
            {
                return string.Format(FormatBaseConnectionString, EngineConfiguration.DataDirectory);
            }
        }

        public static string CompulinkDsnConnectionString
        {
            get
            {
                var csBuilder = new OdbcConnectionStringBuilder();
                csBuilder.Dsn = EngineConfiguration.TorrivelDsnName;
                return csBuilder.ToString();
            }
        }
        public static string CompulinkDbfDsnConnectionString
        {
            get
            {
                var csBuilder = new OdbcConnectionStringBuilder();
                // The DBF DSN is named as the main DSN followed by " DBF".
                csBuilder.Dsn = EngineConfiguration.TorrivelDsnName + " DBF";
                return csBuilder.ToString();
            }
        }

        public static string CompulinkFreeTableConnectionString
        {
            get
            {
                return string.Format(FormatFreeTableConnectionString, CompulinkDirectory.FullName);
            }
        }
        /// <summary>
        /// Double-checked locking. The field is tested again inside the lock so that only one
        /// thread reads the registry. If no key is found or the read fails, the field stays null,
        /// null is returned and the lookup runs again on the next access.
        /// </summary>
        public static DirectoryInfo CompulinkDirectory
        {
            get
            {
                if (_compulinkDirectory == null)
                {
                    lock (InitLock)
                    {
                        if (_compulinkDirectory == null)
                        {
                            try
                            {
                                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + EngineConfiguration.TorrivelDsnName);
                                if (key != null)
                                {
                                    var info = new FileInfo((string)key.GetValue("DataDirectory"));
                                    // DataDirectory is treated as a file path, and its parent gets
                                    // a trailing backslash. "C:\Data\App" gives the directory
                                    // "C:\Data\".
                                    _compulinkDirectory = new DirectoryInfo(Regex.Replace(info.Directory.FullName, @"(?<!\\)$", @"\"));
                                }
                            }
                            catch (Exception ex)
                            {
                                Logging.TrySendException(ex);
                            }
                        }
                    }
                }
                return _compulinkDirectory;
            }
        }
    }
}
