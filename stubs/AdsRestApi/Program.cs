// Stand-in for the database's REST API (AdsBaseApiUrl), over the same SQLite file as the other
// stand-ins. It answers "TABLE(key)" and "TABLE(column = 'value')" with {"d":{"results":[rows]}},
// after checking the Basic credentials against its own arguments.
// Usage: AdsRestApi.exe <prefix, e.g. http://127.0.0.1:8092/ads/> <database file> <user> <password>
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

namespace AdsRestApi
{
    public static class Program
    {
        private static readonly Dictionary<string, string> KeyColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "LENS_RX", "LENSUNIQUE" }, { "PATIENT", "PATUNIQUE" }, { "DOCTOR", "PROVUNIQUE" },
            { "LOCATION", "LOCATION" }, { "EXAM", "EXAMUNIQUE" }, { "BILL", "BILLUNIQUE" },
        };

        public static void Main(string[] args)
        {
            string database = args[1];
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(args[2] + ":" + args[3]));
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("REST API stand-in listening on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                object body;
                try
                {
                    if (context.Request.Headers["Authorization"] != "Basic " + credentials)
                    {
                        status = 401;
                        body = new { error = "Unauthorized" };
                    }
                    else
                    {
                        body = new { d = new { results = Query(database, Uri.UnescapeDataString(context.Request.Url.AbsolutePath)) } };
                    }
                }
                catch (Exception ex)
                {
                    status = 400;
                    body = new { error = ex.Message };
                }
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static List<Dictionary<string, object>> Query(string database, string path)
        {
            Match match = Regex.Match(path, @"/(\w+)\((?:\s*(\w+)\s*=\s*'((?:[^']|'')*)'|([^)]*))\)$");
            if (!match.Success || !KeyColumns.ContainsKey(match.Groups[1].Value))
                throw new ArgumentException("Unknown resource " + path);
            string table = match.Groups[1].Value.ToUpperInvariant();
            string column = match.Groups[2].Success ? match.Groups[2].Value : KeyColumns[table];
            string key = match.Groups[3].Success ? match.Groups[3].Value.Replace("''", "'") : match.Groups[4].Value.Trim();
            if (!Regex.IsMatch(column, @"^\w+$"))
                throw new ArgumentException("Bad column " + column);

            var rows = new List<Dictionary<string, object>>();
            using (var connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                using (var command = new SqliteCommand("select * from " + table + " where " + column + " = :key", connection))
                {
                    command.Parameters.Add(new SqliteParameter(":key", key));
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new Dictionary<string, object>();
                            for (int i = 0; i < reader.FieldCount; i++)
                                row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            rows.Add(row);
                        }
                    }
                }
            }
            return rows;
        }
    }
}
