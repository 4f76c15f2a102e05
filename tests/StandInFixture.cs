/*
 * Creates a fresh temporary run directory and loads the sample SQL into a SQLite database there.
 * It compiles a shim library over the SQLite ODBC driver, writes the ODBC ini files and points the
 * environment at them. It then rewrites the engine configuration to use the run's data directory
 * and test ports, and starts the service host, two helper executables under mono and the admin
 * site. Sql and Resend give tests direct access to both databases, and Dispose stops the admin
 * server, the processes and the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using PribeTia.ControlService;
using Xunit;

namespace PribeTia.Tests
{
    /// <summary>
    /// Runs the engine's control service in this process, over a fresh sample database, the DSN and
    /// the REST API and lab service stand-ins, as start.sh does. Needs MONO_IOMAP=all.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string ApiKey = "3f2a6c1e-8d4b-4f0a-9b7e-2c5d1e6f7a80";
        /// <summary>
        /// The per-run GUID keeps separate test runs from sharing a directory.
        /// </summary>
        public readonly string Run = Path.Combine(Path.GetTempPath(), "pribetia-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The trailing slash matters because callers append table file names directly.
        /// </summary>
        public string DataDirectory { get { return Run + "/data/"; } }
        public readonly EngineControl Control;
        private readonly ServiceHost _host;
        private readonly Process[] _standIns;

        public StandInFixture()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Directory.CreateDirectory(DataDirectory);
            string database = Run + "/practice.sqlite";
            // Replaces the @DATA@ placeholder in the sample SQL with the data directory and pipes
            // the script into sqlite3's standard input.
            Execute("sqlite3", database, File.ReadAllText(root + "/stubs/sample-data.sql").Replace("@DATA@", DataDirectory));
            string odbc;
            // gcc -print-multiarch prints the platform triplet, which gives the library directory
            // holding the SQLite ODBC driver.
            using (Process gcc = Process.Start(new ProcessStartInfo("gcc", "-print-multiarch") { UseShellExecute = false, RedirectStandardOutput = true }))
                odbc = "/usr/lib/" + gcc.StandardOutput.ReadToEnd().Trim() + "/odbc";
            // Compiles the shim with the driver path in the DRIVER macro, and forces a link to the
            // driver with an rpath so it is found at run time.
            Execute("gcc", "-shared -fPIC -o " + Run + "/libodbcshim.so -DDRIVER=\\\"" + odbc + "/libsqlite3odbc.so\\\" " + root + "/stubs/odbc-shim/odbcshim.c -Wl,--no-as-needed " + odbc + "/libsqlite3odbc.so -Wl,-rpath," + odbc + " -ldl", null);
            // Defines driver PribeTiaSQLite as the shim and DSN Torrivel over the new database;
            // ODBCSYSINI names the directory holding odbcinst.ini and ODBCINI names the DSN file.
            File.WriteAllText(Run + "/odbcinst.ini", "[PribeTiaSQLite]\nDriver=" + Run + "/libodbcshim.so\n");
            File.WriteAllText(Run + "/odbc.ini", "[Torrivel]\nDriver=PribeTiaSQLite\nDatabase=" + database + "\n");
            Environment.SetEnvironmentVariable("ODBCSYSINI", Run);
            Environment.SetEnvironmentVariable("ODBCINI", Run + "/odbc.ini");
            // Set before the processes start so that they inherit these variables.
            Environment.SetEnvironmentVariable("ADS_DATABASE_FILE", database);

            // Moves the data path and the 8090, 8091 and 8092 ports to the run's directory and
            // test ports, so the engine reaches the services started below.
            File.WriteAllText(Run + "/EngineConfiguration.xml", File.ReadAllText(root + "/PribeTia/EngineConfiguration.xml")
                .Replace("/tmp/pribetia/data/", DataDirectory).Replace(":8091/", ":18091/").Replace(":8092/", ":18092/").Replace(">8090<", ">" + SitePort + "<"));
            Control = Program.Control(Run + "/EngineConfiguration.xml", Site);
            _host = Program.Host(Control);
            _standIns = new[]
            {
                Start(root + "/stubs/AdsRestApi/bin/Debug/net48/AdsRestApi.exe", "http://127.0.0.1:18092/ads/ " + database + " adsuser adspass"),
                Start(root + "/stubs/LabService/bin/Debug/net48/LabService.exe", "http://127.0.0.1:18091/api/ " + root + "/stubs/LabService/seed.json " + ApiKey),
            };
            Program.StartAdmin(Site, Control.GetConfiguration());
            // Gives the started services two seconds to begin listening before any test runs.
            System.Threading.Thread.Sleep(2000);
        }

        public const int SitePort = 18090;
        public static readonly string Site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../PribeTia.Admin/src"));

        private static void Execute(string program, string arguments, string input)
        {
            // Standard input is redirected only when there is text to feed.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardInput = input != null };
            using (Process process = Process.Start(info))
            {
                if (input != null)
                {
                    process.StandardInput.Write(input);
                    process.StandardInput.Close();
                }
                process.WaitForExit();
                // A nonzero exit fails the fixture's construction, and with it every test in the
                // collection.
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static Process Start(string exe, string arguments)
        {
            return Process.Start(new ProcessStartInfo("mono", exe + " " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        public object Sql(string sql)
        {
            // Runs against the engine's own database, not the practice DSN.
            return Data.Sybase.Connector.ExecuteScalar(Data.Sybase.DbConfiguration.PribeTiaConnectionString, sql);
        }

        /// <summary>Does what History's Resend does to an order.</summary>
        public void Resend(int lensUnique)
        {
            // Both steps are needed: without the state row the order is listed again, and with
            // LABORDER cleared it is sent as a new order.
            Sql("delete from LENS_RX_STATE where LENSUNIQUE = " + lensUnique);
            TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(Data.Sybase.DbConfiguration.CompulinkDsnConnectionString, "update LENS_RX set LABORDER = null where LENSUNIQUE = " + lensUnique);
        }

        public void Dispose()
        {
            AdminHost.WebServer.Stop();
            foreach (Process process in _standIns)
                process.Kill();
            _host.Close();
        }
    }

    /// <summary>
    /// Ties the collection name to one StandInFixture instance, created once and disposed after
    /// every class in the collection has run.
    /// </summary>
    [CollectionDefinition("Stand-ins")]
    public class StandInCollection : ICollectionFixture<StandInFixture> { }
}
