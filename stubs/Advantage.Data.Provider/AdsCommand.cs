// Stand-in for the Advantage provider's command (see AdsConnection.cs): it rewrites the ADS SQL
// that the project uses into SQLite and runs it on the connection's SQLite file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Advantage.Data.Provider
{
    public class AdsParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        public void Add(string name, object value)
        {
            Items.Add(new KeyValuePair<string, object>(name, value));
        }
    }

    public class AdsCommand : IDbCommand
    {
        private static readonly Dictionary<string, string> ColumnTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "autoinc", "INTEGER PRIMARY KEY AUTOINCREMENT" },
            { "integer", "int" },
            { "logical", "bit" },
            { "memo", "text" },
            { "date", "varchar(10)" },
            { "time", "varchar(8)" },
            { "char", "varchar" },
        };

        public AdsCommand(string commandText)
        {
            CommandText = commandText;
        }

        public string CommandText { get; set; }
        public AdsConnection Connection { get; set; }
        public AdsParameterCollection Parameters { get; } = new AdsParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = CreateSqliteCommand())
                return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            DataTable table = Fill();
            return table.Rows.Count == 0 || table.Columns.Count == 0 ? null : table.Rows[0][0];
        }

        public AdsDataReader ExecuteReader()
        {
            return new AdsDataReader(Fill().CreateDataReader(), null);
        }

        public AdsDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new AdsDataReader(Fill().CreateDataReader(), (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
        }

        /// <summary>
        /// Runs the query into a table whose values come back as ADS gives them: integers as Int32,
        /// logicals as Boolean, dates and times as the text stored, and an unnamed expression as EXPR.
        /// </summary>
        internal DataTable Fill()
        {
            var table = new DataTable();
            var rows = new List<object[]>();
            using (SqliteCommand command = CreateSqliteCommand())
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    if (!Regex.IsMatch(name, @"^\w+$"))
                        name = "EXPR";
                    string unique = name;
                    for (int n = 1; table.Columns.Contains(unique); n++)
                        unique = name + "_" + n;
                    table.Columns.Add(unique);
                }
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        object value = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                        if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                            value = (int)(long)value;
                        values[i] = value;
                    }
                    rows.Add(values);
                }
            }
            for (int i = 0; i < table.Columns.Count; i++)
            {
                object sample = rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value);
                if (sample != null)
                    table.Columns[i].DataType = sample.GetType();
            }
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        private SqliteCommand CreateSqliteCommand()
        {
            var command = new SqliteCommand(Translate(CommandText, Connection.DataDirectory), Connection.Inner);
            foreach (var parameter in Parameters.Items)
                command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value ?? DBNull.Value));
            return command;
        }

        /// <summary>
        /// Rewrites ADS SQL: quoted paths become canonical table names, bare table names resolve in
        /// the data directory, ADS column types become SQLite ones, a created table replaces one of
        /// that name, and sp_GetTables lists the directory's tables.
        /// </summary>
        internal static string Translate(string sql, string directory)
        {
            if (Regex.IsMatch(sql, @"^\s*execute\s+procedure\s+sp_GetTables\b", RegexOptions.IgnoreCase))
            {
                string prefix = (directory + "/").Replace("'", "''");
                return "select substr(name, " + (prefix.Length + 1) + ") as TABLE_NAME from sqlite_master where type = 'table' and substr(name, 1, " + prefix.Length + ") = '" + prefix + "'";
            }

            // Single-quoted literals are left as they are; only the SQL between them is rewritten.
            sql = string.Join("", Regex.Split(sql, "('(?:[^']|'')*')").Select(part => part.StartsWith("'") ? part : TranslateNames(part, directory)));
            if (Regex.IsMatch(sql, @"^\s*create\s+table\b", RegexOptions.IgnoreCase))
            {
                sql = Regex.Replace(sql, @"(?<=[(,]\s*\w+\s+)(\w+)(?=\s*(\(\s*\d+\s*\))?\s*[,)])",
                    m => ColumnTypes.ContainsKey(m.Value) ? ColumnTypes[m.Value] : m.Value);
                // On the server a free table is a file in its folder and goes with it; here it stays
                // in the SQLite file, so a new one replaces it.
                sql = Regex.Replace(sql, @"^\s*create\s+table\s+(""[^""]*"")", "drop table if exists $1; $0", RegexOptions.IgnoreCase);
            }
            return sql;
        }

        private static string TranslateNames(string sql, string directory)
        {
            sql = Regex.Replace(sql, "\"([^\"]*[/\\\\][^\"]*)\"", m => "\"" + AdsConnection.CanonicalPath(m.Groups[1].Value) + "\"");
            return Regex.Replace(sql, @"\b(from|join|into|update|table)(\s+)([A-Za-z_]\w*)\b",
                m => m.Groups[1].Value + m.Groups[2].Value + "\"" + directory + "/" + m.Groups[3].Value + "\"",
                RegexOptions.IgnoreCase);
        }

        #region IDbCommand
        IDbConnection IDbCommand.Connection { get { return null; } set { throw new NotSupportedException(); } }
        IDbTransaction IDbCommand.Transaction { get; set; }
        int IDbCommand.CommandTimeout { get; set; }
        CommandType IDbCommand.CommandType { get; set; }
        /// <summary>
        /// Through IDbCommand this stub throws NotSupportedException for Parameters and also for
        /// CreateParameter, and it returns null for Connection and rejects any assignment to it.
        /// The real provider's command returns its parameter collection, creates parameters and
        /// exposes its AdsConnection. Callers that only see the command as IDbCommand therefore
        /// cannot bind parameters or reach the connection here.
        /// </summary>
        IDataParameterCollection IDbCommand.Parameters { get { throw new NotSupportedException(); } }
        UpdateRowSource IDbCommand.UpdatedRowSource { get; set; }
        /// <summary>
        /// Cancel and Prepare do nothing in this stub. Every query runs to completion inside Fill
        /// before a reader is returned, so there is nothing to stop.
        /// </summary>
        void IDbCommand.Cancel() { }
        IDbDataParameter IDbCommand.CreateParameter() { throw new NotSupportedException(); }
        void IDbCommand.Prepare() { }
        IDataReader IDbCommand.ExecuteReader() { return ExecuteReader(); }
        IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior) { return ExecuteReader(behavior); }
        /// <summary>
        /// Dispose does nothing in this stub. Each SqliteCommand is already disposed inside
        /// ExecuteNonQuery or Fill, and the connection stays open until it is closed separately.
        /// </summary>
        public void Dispose() { }
        #endregion IDbCommand
    }

    public class AdsDataAdapter
    {
        private readonly AdsCommand _command;

        public AdsDataAdapter(AdsCommand command)
        {
            _command = command;
        }

        public int Fill(DataSet dataSet)
        {
            DataTable table = _command.Fill();
            table.TableName = "Table";
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }
    }
}
