/*
 * Runs SQL over SqlClient behind IConnector, with the same call path as the ODBC connector.
 * StringBuilder overloads become strings, and string overloads build a SqlCommand with no
 * connection. The IDbCommand overload accepts only a SqlCommand, attaches the lazily opened shared
 * connection when the command has none, and executes it. The IDbCommand overloads,
 * GetConnectionString and AssignSqlConnection are virtual, so a derived class can change how
 * commands run and how connections are found. The static overloads build a plain Connector for a
 * single call and dispose it, except when returning a reader. GetDataSet adds the procedure name
 * and parameter values to a SqlException's Data.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace TelmeNix.Data.SqlClient
{
	public class Connector: IConnector 
	{	
		/// <summary>
		/// Shared by every call whose command has no connection, until Dispose closes it and resets
		/// it to null.
		/// </summary>
		SqlConnection _connection = null;
		
        /// <summary>
        /// Reading it creates and opens a connection from GetConnectionString() on first use, then
        /// returns that same object regardless of its state. The setter lets a derived class supply
        /// its own connection, which AssignSqlConnection attaches and Dispose closes and disposes
        /// like a created one.
        /// </summary>
        protected SqlConnection Connection
        {
			get 
			{ 
				if(_connection == null)
				{ 
					_connection = new SqlConnection(GetConnectionString());;
					_connection.Open();
				}
				return _connection; 
			}
			set { _connection = value; }
        }
        
    	/// <summary>
    	/// Read only through GetConnectionString, and only when no connection exists yet.
    	/// </summary>
    	protected string ConnectionString {	get; set;}
    	
    	/// <summary>
    	/// Dispose(false) skips the connection, since it is a managed object that may already be
    	/// finalized.
    	/// </summary>
    	~Connector()
		{
			Dispose(false);
		}
    	
        /// <summary>
        /// Lets a derived class start without a connection string and supply one through the
        /// property, GetConnectionString or the Connection setter.
        /// </summary>
        protected Connector()
        {
        }
    
        public Connector(string connectionString) : this()
        {
        	ConnectionString = connectionString;
        }

        #region Dispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The Open bit of the flags enum is tested with a mask. Nulling the field afterwards makes
		/// the next read of Connection open a fresh connection rather than return a disposed one.
		/// </summary>
		protected void Dispose(bool freeManagedResources)
		{
			if(freeManagedResources) 
			{ 
              if (_connection != null)
              {              
                if((_connection.State & System.Data.ConnectionState.Open) == System.Data.ConnectionState.Open)
                {
                    _connection.Close();
                }
                _connection.Dispose();
                _connection = null;
              }
			}
		}

        #endregion Dispose

		/// <summary>
		/// Overriding this changes the string used whenever Connection creates a connection, for
		/// example one computed at run time.
		/// </summary>
		protected virtual string GetConnectionString()
		{
			return ConnectionString;
		}

        public DataTable GetDataTable(StringBuilder sql)
        {
            return GetDataTable(sql.ToString());
        }

        /// <summary>
        /// The throwaway command is disposed after the table returns; the shared connection stays
        /// open for later calls on this instance.
        /// </summary>
        public DataTable GetDataTable(string sql)
        {
            DataTable dt = null;

            using (SqlCommand sqlC = GetSqlCommand( sql))
            {
                dt = GetDataTable(sqlC);
            }
            
            return dt;
        }

        /// <summary>
        /// Goes through the virtual GetDataSet, so its overrides and its exception enrichment apply
        /// here too. Returns null when there is no result set; otherwise the first table is removed
        /// from the set so it can be returned alone.
        /// </summary>
        public virtual DataTable GetDataTable(IDbCommand dbC)
        {
            DataTable dt = null;
            DataSet ds = null;
            
            ds = GetDataSet(dbC);
            if (ds.Tables.Count > 0)
            {	
                dt = ds.Tables[0];
                ds.Tables.Remove(dt);
            }
            
            return dt;
        }

        public static DataTable GetDataTable(string connectionString, StringBuilder sql)
        {
            return GetDataTable(connectionString, sql.ToString());
        }

        public static DataTable GetDataTable(string connectionString, string sql)
        {
            DataTable dt = null;

            using (SqlCommand sqlC = GetSqlCommand( sql))
            {
                dt = GetDataTable(connectionString, sqlC);
            }
            
            return dt;
        }

        /// <summary>
        /// Builds a plain Connector, not a derived type, so overrides of the virtual methods never
        /// apply to the static helpers. The connection lives only for this call.
        /// </summary>
        public static DataTable GetDataTable(string connectionString, SqlCommand sqlC)
        {
            DataTable dt = null;
            using (Connector myC = new Connector(connectionString))
            {
                dt = myC.GetDataTable(sqlC);
            }
            
            return dt;
        }

        public DataSet GetDataSet(StringBuilder sql)
        {
            return GetDataSet(sql.ToString());
        }

        public DataSet GetDataSet(string sql)
        {
            DataSet ds = null;

            using (SqlCommand sqlC = GetSqlCommand( sql))
            {
                ds = GetDataSet(sqlC);
            }
            
            return ds;
        }

        /// <summary>
        /// Fill leaves the connection open because AssignSqlConnection opened it first, so the same
        /// instance can run further commands.
        /// </summary>
        public virtual DataSet GetDataSet(IDbCommand dbC)
        {
            DataSet myDataSet = null;
            SqlCommand sqlC = dbC as SqlCommand;
            if (sqlC == null)
            {
                throw new InvalidOperationException("SqlClient Connector expects SqlCommand");
            }
            
            AssignSqlConnection(sqlC);

            SqlDataAdapter myDataAdapter = new SqlDataAdapter(sqlC);
            myDataSet = new DataSet();
            try
            {
	            myDataAdapter.Fill(myDataSet);
            }
            catch (SqlException ex)
            {
            	// Only stored procedure failures are enriched: "command" holds the procedure name
            	// and, when parameters exist, "parameters" maps each name to its value. For
            	// example, a procedure with @id = 7 gives {"@id": 7}.
            	if(sqlC.CommandType == CommandType.StoredProcedure)
            	{
	            	ex.Data.Add("command", sqlC.CommandText);
	            	if(sqlC.Parameters.Count > 0)
						ex.Data.Add("parameters", sqlC.Parameters.OfType<SqlParameter>().ToDictionary(k=>k.ParameterName, v=>v.Value));
            	}
            	// The bare throw rethrows the same SqlException, keeping its stack trace along
            	// with the Data entries just added.
            	throw;
            }

            return myDataSet;
        }

        public static DataSet GetDataSet(string connectionString, StringBuilder sql)
        {
            return GetDataSet(connectionString, sql.ToString());
        }

        public static DataSet GetDataSet(string connectionString, string sql)
        {
            DataSet myDataSet = null;

            using (SqlCommand sqlC = GetSqlCommand( sql))
            {
                myDataSet = GetDataSet(connectionString, sqlC);
            }

            return myDataSet;
        }

        public static DataSet GetDataSet(string connectionString, SqlCommand sqlC)
        {
            DataSet ds = null;
            using (Connector myC = new Connector(connectionString))
            {
                ds = myC.GetDataSet(sqlC);
            } 
            return ds;
        }

        public  object ExecuteScalar(StringBuilder sql)
        {
            return ExecuteScalar(sql.ToString());
        }

        public object ExecuteScalar(string sql)
        {
            object returnValue = null;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                returnValue = ExecuteScalar (myCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Yields null when no row is returned and DBNull.Value for a SQL NULL cell; the typed
        /// overload relies on that difference.
        /// </summary>
        public virtual object ExecuteScalar(IDbCommand dbC)
        {
            object returnValue = null;
            SqlCommand sqlC = dbC as SqlCommand;
            if (sqlC == null)
            {
                throw new InvalidOperationException("SqlClient Connector expects SqlCommand");
            }
            
            AssignSqlConnection(sqlC);
            returnValue = sqlC.ExecuteScalar();
            return returnValue;
        }

        public T ExecuteScalar<T>(StringBuilder sql)
        {
            return ExecuteScalar<T>(sql.ToString());
        }

        public T ExecuteScalar<T>(string sql)
        {
            T returnValue = default(T);

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                returnValue = ExecuteScalar<T> (myCommand);
            }

            return returnValue;
        }      

        /// <summary>
        /// Calls the virtual untyped ExecuteScalar, so overriding that method also changes every
        /// typed result.
        /// </summary>
        public virtual T ExecuteScalar<T>(IDbCommand dbC)
        {
        	T returnValue = default(T);
            
            object scalarReturnValue = ExecuteScalar(dbC);
            
            if(scalarReturnValue != null && scalarReturnValue != DBNull.Value)
			{				
				// The cast unboxes into T after converting to the non-nullable underlying type.
				// For example, T = decimal? with an int 3 gives 3m; a SQL NULL or no row leaves
				// default(T).
				returnValue = (T) Convert.ChangeType(scalarReturnValue, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));				
			}
            return returnValue;
        }

        public static object ExecuteScalar(string connectionString, StringBuilder sql)
        {
            return ExecuteScalar(connectionString, sql.ToString());
        }

        public static object ExecuteScalar(string connectionString, string sql)
        {
            object returnValue = null;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                returnValue = ExecuteScalar(connectionString, myCommand);
            }

            return returnValue;
        }

        public static object ExecuteScalar(string connectionString, SqlCommand sqlC)
        {
            object returnValue = null;

            using (Connector myC = new Connector(connectionString))
            {
                 returnValue = myC.ExecuteScalar(sqlC);
            }

            return returnValue;
        }

        public static T ExecuteScalar<T>(string connectionString, StringBuilder sql)
        {
            return ExecuteScalar<T>(connectionString, sql.ToString());
        }

        public static T ExecuteScalar<T>(string connectionString, string sql)
        {
            T returnValue = default(T);

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                returnValue = ExecuteScalar<T>(connectionString, myCommand);
            }

            return returnValue;
        }

        public static T ExecuteScalar<T>(string connectionString, SqlCommand sqlC)
        {
            T returnValue = default(T);

            using (Connector myC = new Connector(connectionString))
            {
                returnValue = myC.ExecuteScalar<T>(sqlC);
            }

            return returnValue;
        }

        public int ExecuteNonQuery(StringBuilder sql)
        {
            return ExecuteNonQuery(sql.ToString());
        }

        public int ExecuteNonQuery(string sql)
        {
            int returnValue = 0;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                 returnValue = ExecuteNonQuery (myCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the count reported by SqlCommand.ExecuteNonQuery, after the connection has been
        /// attached and opened.
        /// </summary>
        public virtual int ExecuteNonQuery(IDbCommand dbC)
        {
            int returnValue = 0;
            SqlCommand sqlC = dbC as SqlCommand;
            if (sqlC == null)
            {
                throw new InvalidOperationException("SqlClient Connector expects SqlCommand");
            }
            
            AssignSqlConnection(sqlC);
            
            returnValue = sqlC.ExecuteNonQuery();
            
            return returnValue;
        }

        public static int ExecuteNonQuery(string connectionString, StringBuilder sql)
        {
            return ExecuteNonQuery(connectionString, sql.ToString());
        }

        public static int ExecuteNonQuery(string connectionString, string sql)
        {
            int result = 0;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                result = ExecuteNonQuery(connectionString, myCommand);
            }

            return result;
        }

        public static int ExecuteNonQuery(string connectionString, SqlCommand sqlC)
        {
            int result = 0;

            using (Connector myC = new Connector(connectionString))
            {
             	result = myC.ExecuteNonQuery(sqlC);
            }

            return result;
        }

        public IDataReader ExecuteReader(StringBuilder sql)
        {
            return ExecuteReader(sql.ToString());
        }

        /// <summary>
        /// The returned reader must be closed by the caller, and that also closes the shared
        /// connection because this command brought none.
        /// </summary>
        public IDataReader ExecuteReader(string sql)
        {
            IDataReader returnValue = null;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                returnValue = ExecuteReader(myCommand);
            }

            return returnValue;
        }

        public virtual IDataReader ExecuteReader(IDbCommand dbC)
        {
            IDataReader returnValue = null;
            SqlCommand sqlC = dbC as SqlCommand;
            if (sqlC == null)
            {
                throw new InvalidOperationException("SqlClient Connector expects SqlCommand");
            }
            
            SqlDataReader Reader = null;
            
            // CloseConnection is used only for the connector's own connection, so closing the
            // reader closes it and the next call reopens it via AssignSqlConnection. A caller's
            // connection stays open after the reader closes.
            if(AssignSqlConnection(sqlC))
            {
            	Reader = sqlC.ExecuteReader(CommandBehavior.CloseConnection);
            }
            else
            {
            	Reader = sqlC.ExecuteReader();
            }
            returnValue = Reader;

            return returnValue;
        }

        public static IDataReader ExecuteReader(string connectionString, StringBuilder sql)
        {
            return ExecuteReader(connectionString, sql.ToString());
        }

        public static IDataReader ExecuteReader(string connectionString, string sql)
        {
            IDataReader result = null;

            using (SqlCommand myCommand = GetSqlCommand( sql))
            {
                result = ExecuteReader(connectionString, myCommand);
            }

            return result;
        }

        /// <summary>
        /// Deliberately not disposed once a reader is returned: the reader needs the open
        /// connection, which closes when the reader closes.
        /// </summary>
        public static IDataReader ExecuteReader(string connectionString, SqlCommand sqlC)
        {
			Connector connector = new Connector(connectionString);
			try
			{
				return connector.ExecuteReader(sqlC);
			}
			catch
			{
				// No reader was made to close the connection, so the connector closes it.
				connector.Dispose();
				throw;
			}
        }

        /// <summary>
        /// A command with no connection and the Text command type, so AssignSqlConnection attaches
        /// the shared connection.
        /// </summary>
        private static SqlCommand GetSqlCommand(string sql)
        {
            SqlCommand sqlC = new SqlCommand(sql);
            sqlC.CommandText = sql;
            return sqlC;
        }
        
        /// <summary>
        /// Returns true only when it attached the connector's own connection, which decides whether
        /// ExecuteReader uses CloseConnection. Any closed connection on the command is opened,
        /// including a caller's, and stays open after the call.
        /// </summary>
        protected virtual bool AssignSqlConnection(SqlCommand sqlC)
        {
            bool returnValue = false;
        	if(sqlC.Connection == null)
			{
				sqlC.Connection = Connection;
				returnValue = true;
			}
			if ((sqlC.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            {
                sqlC.Connection.Open();
            }
	        return returnValue;
        }
    }
}
