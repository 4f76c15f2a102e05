/*
 * Runs SQL against an Advantage database through one lazily opened AdsConnection per instance.
 * Each operation accepts SQL as a StringBuilder, a string or a command, wraps text in an
 * AdsCommand and attaches the instance connection unless the command already has one. The static
 * overloads build a temporary Connector from a connection string, run one operation and dispose
 * it. The exception is ExecuteReader, where closing the reader closes the connection. Only
 * AdsCommand is accepted. Any other IDbCommand raises InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Advantage.Data.Provider;
using TelmeNix.Data;

namespace PribeTia.Data.Sybase
{
    public class Connector : IConnector, IDisposable
    {
        /// <summary>
        /// Created and opened on first use, then reused until Dispose clears it. After a reader
        /// closes it, AssignAdsConnection reopens the same object.
        /// </summary>
        private AdsConnection _connection;
        protected AdsConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = new AdsConnection(ConnectionString);
                    _connection.Open();
                }
                return _connection;
            }
        }

        private string ApplicationName { get; set; }
        protected string ConnectionString { get; set; }

        #region Constructor/Destructor
        /// <summary>
        /// The finalizer calls Dispose(false), which frees nothing. The connection is closed only
        /// by an explicit Dispose.
        /// </summary>
        ~Connector()
        {
            Dispose(false);
        }

        protected Connector() { }
        public Connector(string connectionString) : this()
        {
            this.ConnectionString = connectionString;
        }
        #endregion Constructor/Destructor

        #region Methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool freeManagedResources)
        {
            if (freeManagedResources)
            {
                if (_connection != null)
                {
                    // State is tested as a flag, so Open is found even when it is combined with
                    // another state bit.
                    if ((_connection.State & ConnectionState.Open) == ConnectionState.Open)
                        _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }
            }
        }

        #region GetDataTable
        public DataTable GetDataTable(System.Text.StringBuilder sql)
        {
            return GetDataTable(sql.ToString());
        }
        public DataTable GetDataTable(string sql)
        {
            return GetDataTable(GetAdsCommand(sql));
        }
        /// <summary>
        /// The first table is removed from its DataSet so it can be returned on its own, for
        /// example to add to another DataSet. A query that yields no tables returns null.
        /// </summary>
        public virtual DataTable GetDataTable(IDbCommand dbC)
        {
            DataTable dt = null;
            DataSet ds = GetDataSet(dbC);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
                ds.Tables.Remove(dt);
            }
            return dt;
        }

        public static DataTable GetDataTable(string connectionString, System.Text.StringBuilder sql)
        {
            return GetDataTable(connectionString, sql.ToString());
        }
        public static DataTable GetDataTable(string connectionString, string sql)
        {
            return GetDataTable(connectionString, GetAdsCommand(sql));
        }
        /// <summary>
        /// When adsC already carries its own connection, the temporary connector never opens one,
        /// and its Dispose leaves that connection untouched.
        /// </summary>
        public static DataTable GetDataTable(string connectionString, AdsCommand adsC)
        {
            DataTable dt = null;
            using (var connector = new Connector(connectionString))
            {
                dt = connector.GetDataTable(adsC);
            }
            return dt;
        }
        #endregion GetDataTable

        #region GetDataSet
        public DataSet GetDataSet(System.Text.StringBuilder sql)
        {
            return GetDataSet(sql.ToString());
        }
        public DataSet GetDataSet(string sql)
        {

            return GetDataSet(GetAdsCommand(sql));
        }
        /// <summary>
        /// Fill runs every result set of the command, and each one becomes a table of the returned
        /// DataSet.
        /// </summary>
        public DataSet GetDataSet(IDbCommand dbC)
        {
            AdsCommand adsC = dbC as AdsCommand;
            if (adsC == null)
                throw new InvalidOperationException("Ads Connector expects AdsCommand");
            AssignAdsConnection(adsC);
            AdsDataAdapter adapter = new AdsDataAdapter(adsC);
            DataSet ds = new DataSet();
            adapter.Fill(ds);

            return ds;
        }


        public static DataSet GetDataSet(string connectionString, System.Text.StringBuilder sql)
        {
            return GetDataSet(connectionString, sql.ToString());
        }
        public static DataSet GetDataSet(string connectionString, string sql)
        {
            return GetDataSet(connectionString, GetAdsCommand(sql));
        }
        public static DataSet GetDataSet(string connectionString, AdsCommand adsC)
        {
            DataSet ds = null;
            using (var connector = new Connector(connectionString))
            {
                ds = connector.GetDataSet(adsC);
            }
            return ds;
        }
        #endregion GetDataSet

        #region ExecuteScalar
        public object ExecuteScalar(System.Text.StringBuilder sql)
        {
            return ExecuteScalar(sql.ToString());
        }
        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(GetAdsCommand(sql));
        }
        /// <summary>
        /// Returns the first column of the first row, as the provider reports it.
        /// </summary>
        public object ExecuteScalar(IDbCommand dbC)
        {
            AdsCommand adsC = dbC as AdsCommand;
            if (adsC == null)
                throw new InvalidOperationException("Ads Connector expects AdsCommand");
            AssignAdsConnection(adsC);

            return adsC.ExecuteScalar();
        }

        public T ExecuteScalar<T>(System.Text.StringBuilder sql)
        {
            return ExecuteScalar<T>(sql.ToString());
        }
        public T ExecuteScalar<T>(string sql)
        {
            return ExecuteScalar<T>(GetAdsCommand(sql));
        }
        /// <summary>
        /// A null or DBNull result returns default(T). Otherwise Convert.ChangeType is used, to
        /// the underlying type of a Nullable&lt;T&gt; target, and throws for a value it cannot
        /// convert.
        /// </summary>
        public virtual T ExecuteScalar<T>(IDbCommand dbC)
        {
            T value = default(T);
            object obj = ExecuteScalar(dbC);
            if (obj != null && obj != DBNull.Value)
            {
                // For T = int? with a database value of type long 5, the target type becomes Int32
                // and the result is 5. For T = string the value is converted with its ToString
                // form.
                value = (T)Convert.ChangeType(obj, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
            return value;
        }


        public static object ExecuteScalar(string connectionString, System.Text.StringBuilder sql)
        {
            return ExecuteScalar(connectionString, sql.ToString());
        }
        public static object ExecuteScalar(string connectionString, string sql)
        {
            return ExecuteScalar(connectionString, GetAdsCommand(sql));
        }
        public static object ExecuteScalar(string connectionString, AdsCommand adsC)
        {
            object ret = null;
            using (var connector = new Connector(connectionString))
            {
                ret = connector.ExecuteScalar(adsC);
            }
            return ret;
        }

        public static T ExecuteScalar<T>(string connectionString, System.Text.StringBuilder sql)
        {
            return ExecuteScalar<T>(connectionString, sql.ToString());
        }
        public static T ExecuteScalar<T>(string connectionString, string sql)
        {
            return ExecuteScalar<T>(connectionString, GetAdsCommand(sql));
        }
        public static T ExecuteScalar<T>(string connectionString, AdsCommand adsC)
        {
            T ret = default(T);
            using (var connector = new Connector(connectionString))
            {
                ret = connector.ExecuteScalar<T>(adsC);
            }
            return ret;
        }
        #endregion ExecuteScalar

        #region ExecuteNonQuery
        public int ExecuteNonQuery(System.Text.StringBuilder sql)
        {
            return ExecuteNonQuery(sql.ToString());
        }
        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(GetAdsCommand(sql));
        }
        /// <summary>
        /// Returns the provider's count of affected rows.
        /// </summary>
        public int ExecuteNonQuery(IDbCommand dbC)
        {
            AdsCommand adsC = dbC as AdsCommand;
            if (adsC == null)
                throw new InvalidOperationException("Ads Connector expects AdsCommand");
            AssignAdsConnection(adsC);

            return adsC.ExecuteNonQuery();
        }



        public static int ExecuteNonQuery(string connectionString, System.Text.StringBuilder sql)
        {
            return ExecuteNonQuery(connectionString, sql.ToString());
        }
        public static int ExecuteNonQuery(string connectionString, string sql)
        {
            return ExecuteNonQuery(connectionString, GetAdsCommand(sql));
        }
        public static int ExecuteNonQuery(string connectionString, AdsCommand adsC)
        {
            int ret = 0;
            using (var connector = new Connector(connectionString))
            {
                ret = connector.ExecuteNonQuery(adsC);
            }
            return ret;
        }

        #endregion ExecuteNonQuery

        #region ExecuteReader
        public IDataReader ExecuteReader(System.Text.StringBuilder sql)
        {
            return ExecuteReader(sql.ToString());
        }
        public IDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(GetAdsCommand(sql));
        }
        public IDataReader ExecuteReader(IDbCommand dbC)
        {
            AdsCommand adsC = dbC as AdsCommand;
            if (adsC == null)
                throw new InvalidOperationException("Ads Connector expects AdsCommand");

            AdsDataReader reader = null;
            // When the instance connection was attached, CloseConnection makes closing the reader
            // close that shared connection too. A caller-supplied connection is left open for its
            // owner.
            bool isOurConn = AssignAdsConnection(adsC);
            if (isOurConn)
                reader = adsC.ExecuteReader(CommandBehavior.CloseConnection);
            else
                reader = adsC.ExecuteReader();

            return reader;
        }


        public static IDataReader ExecuteReader(string connectionString, System.Text.StringBuilder sql)
        {
            return ExecuteReader(connectionString, sql.ToString());
        }
        public static IDataReader ExecuteReader(string connectionString, string sql)
        {
            return ExecuteReader(connectionString, GetAdsCommand(sql));
        }
        /// <summary>
        /// The temporary connector is not disposed once it returns a reader. The reader's
        /// CloseConnection behaviour is what closes its connection.
        /// </summary>
        public static IDataReader ExecuteReader(string connectionString, AdsCommand adsC)
        {
            var connector = new Connector(connectionString);
            try
            {
                return connector.ExecuteReader(adsC);
            }
            catch
            {
                // No reader was made to close the connection, so the connector closes it.
                connector.Dispose();
                throw;
            }
        }
        #endregion ExecuteReader
        #endregion Methods

        #region Helpers
        /// <summary>
        /// Only the text is set. AssignAdsConnection supplies the connection later.
        /// </summary>
        private static AdsCommand GetAdsCommand(string sql)
        {
            return new AdsCommand(sql);
        }
        /// <summary>
        /// Opens the command's connection if it is not open, whoever owns it. Returns true only
        /// when the instance connection was attached, so ExecuteReader knows it may close it.
        /// </summary>
        private bool AssignAdsConnection(AdsCommand dbC)
        {
            bool isInstanceConn = false;
            if (dbC.Connection == null)
            {
                dbC.Connection = Connection;
                isInstanceConn = true;
            }
            if ((dbC.Connection.State & ConnectionState.Open) != ConnectionState.Open)
                dbC.Connection.Open();

            return isInstanceConn;
        }
        #endregion Helpers
    }
}
