// Stand-in for the Advantage Database Server and its .NET provider (not served by any registry).
// One SQLite file, named by the environment variable ADS_DATABASE_FILE, plays the server: the
// practice tables live there under their bare names and each free table under its canonical full
// path ("<DataDirectory>/NAME"). "Data Source=<dir>" is the directory that bare names resolve in.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Advantage.Data.Provider
{
    public class AdsConnection : IDisposable
    {
        internal SqliteConnection Inner { get; private set; }

        /// <summary>The canonical Data Source directory, without a trailing slash.</summary>
        internal string DataDirectory { get; private set; }

        public AdsConnection(string connectionString)
        {
            Match source = Regex.Match(connectionString ?? string.Empty, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
            DataDirectory = CanonicalPath(source.Groups[1].Value).TrimEnd('/');
        }

        public ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        public void Open()
        {
            string file = Environment.GetEnvironmentVariable("ADS_DATABASE_FILE");
            if (string.IsNullOrWhiteSpace(file))
                throw new InvalidOperationException("ADS_DATABASE_FILE does not name the database file");
            Inner = new SqliteConnection("Data Source=" + file);
            Inner.Open();
            using (var pragma = new SqliteCommand("PRAGMA busy_timeout = 10000; PRAGMA journal_mode = WAL;", Inner))
                pragma.ExecuteNonQuery();
        }

        public void Close()
        {
            if (Inner != null)
                Inner.Close();
        }

        public void Dispose()
        {
            if (Inner != null)
                Inner.Dispose();
            Inner = null;
        }

        /// <summary>
        /// "C:\a\..\b/\c" style paths become "/b/c": backslashes are separators, and the result is
        /// absolute.
        /// </summary>
        internal static string CanonicalPath(string path)
        {
            path = (path ?? string.Empty).Trim().Replace('\\', '/');
            if (path.Length == 0)
                return path;
            string full = Path.GetFullPath(path);
            return Regex.Replace(full, "/{2,}", "/");
        }
    }
}
