/*
 * Runs SQL over ODBC behind IConnector. Each StringBuilder overload becomes a string, and each
 * string overload builds a throwaway OdbcCommand that it passes to the IDbCommand overload. That
 * overload accepts only an OdbcCommand, gives it the connector's lazily opened connection if it
 * has none, and runs it. Every call whose command has no connection of its own shares that one
 * connection until Dispose. The static overloads take a connection string and create a Connector
 * for one call, disposing it afterwards. The reader overload is the exception: its connection is
 * left for the reader to close.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Text;

namespace TelmeNix.Data.Odbc
{
	public class Connector: IConnector 
	{	
		/// <summary>
		/// Created and opened on the first read of Connection, then shared by later instance calls
		/// until Dispose closes it and sets it back to null.
		/// </summary>
		OdbcConnection _connection = null;
		
        /// <summary>
        /// Later reads return the same object without checking its state. A connection closed by a
        /// reader made with CloseConnection therefore comes back closed, and AssignOdbcConnection
        /// reopens it. After Dispose, the next read builds a fresh connection.
        /// </summary>
        protected OdbcConnection Connection
        {
			get 
			{ 
				if(_connection == null)
				{ 
					_connection = new OdbcConnection(ConnectionString);
					_connection.Open();
				}
				return _connection; 
			}
        }
        
        readonly object LockObject = new object();
    	    	
    	private string ApplicationName {	get; set;}
        
    	/// <summary>
    	/// Read only when the connection is first created, so changing it has no effect on an
    	/// existing connection until Dispose clears it.
    	/// </summary>
    	protected string ConnectionString {	get; set;}
    	
    	/// <summary>
    	/// Dispose(false) leaves the connection alone, since it is a managed object that may
    	/// already have been finalized.
    	/// </summary>
    	~Connector()
		{
			Dispose(false);
		}
    	
        /// <summary>
        /// Leaves ConnectionString unset, for derived classes that set it before Connection is
        /// first read.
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
		/// ConnectionState is a flags enum, so the Open bit is tested with a mask. Closing,
		/// disposing and then nulling the field means a later read of Connection opens a new
		/// connection instead of returning a disposed one.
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
        /// Like every StringBuilder overload here, this converts the SQL to a string and follows
        /// the string path.
        /// </summary>
        public DataTable GetDataTable(StringBuilder sql)
        {
            return GetDataTable(sql.ToString());
        }

        /// <summary>
        /// The built command has no connection, so the IDbCommand overload attaches the shared one.
        /// The command is disposed once the table is returned, but the connection stays open for
        /// later calls.
        /// </summary>
        public DataTable GetDataTable(string sql)
        {
            DataTable dt = null;

            using (OdbcCommand odbcC = GetOdbcCommand( sql))
            {
                dt = GetDataTable(odbcC);
            }
            
            return dt;
        }

        /// <summary>
        /// Returns only the first result table, or null when the SQL produced no result set. The
        /// table is removed from the DataSet because a DataTable belongs to at most one set. For
        /// example, a batch of two SELECTs fills two tables, and only the first is returned,
        /// detached.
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

            using (OdbcCommand odbcC = GetOdbcCommand( sql))
            {
                dt = GetDataTable(connectionString, odbcC);
            }
            
            return dt;
        }

        /// <summary>
        /// The new Connector is disposed on return, so its connection lasts this one call. A
        /// command that already carries its own connection keeps it, and that connection is left
        /// open.
        /// </summary>
        public static DataTable GetDataTable(string connectionString, OdbcCommand odbcC)
        {
            DataTable dt = null;
            using (Connector myC = new Connector(connectionString))
            {
                dt = myC.GetDataTable(odbcC);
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

            using (OdbcCommand odbcC = GetOdbcCommand( sql))
            {
                ds = GetDataSet(odbcC);
            }
            
            return ds;
        }

        /// <summary>
        /// AssignOdbcConnection opens the connection before Fill, and Fill leaves an already open
        /// connection open. The shared connection therefore stays usable for the next call.
        /// </summary>
        public DataSet GetDataSet(IDbCommand dbC)
        {
            DataSet myDataSet = null;
            OdbcCommand odbcC = dbC as OdbcCommand;
            if (odbcC == null)
            {
                throw new InvalidOperationException("Odbc Connector expects OdbcCommand");
            }
            
            AssignOdbcConnection(odbcC);

            OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(odbcC);
            myDataSet = new DataSet();
            myDataAdapter.Fill(myDataSet);

            return myDataSet;
        }

        public static DataSet GetDataSet(string connectionString, StringBuilder sql)
        {
            return GetDataSet(connectionString, sql.ToString());
        }

        public static DataSet GetDataSet(string connectionString, string sql)
        {
            DataSet myDataSet = null;

            using (OdbcCommand odbcC = GetOdbcCommand( sql))
            {
                myDataSet = GetDataSet(connectionString, odbcC);
            }

            return myDataSet;
        }

        public static DataSet GetDataSet(string connectionString, OdbcCommand odbcC)
        {
            DataSet ds = null;
            using (Connector myC = new Connector(connectionString))
            {
                ds = myC.GetDataSet(odbcC);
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

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                returnValue = ExecuteScalar (myCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the first column of the first row: null when no row comes back, DBNull.Value
        /// when that cell is SQL NULL.
        /// </summary>
        public object ExecuteScalar(IDbCommand dbC)
        {
            object returnValue = null;
            OdbcCommand odbcC = dbC as OdbcCommand;
            if (odbcC == null)
            {
                throw new InvalidOperationException("Odbc Connector expects OdbcCommand");
            }
            
            AssignOdbcConnection(odbcC);
            returnValue = odbcC.ExecuteScalar();
            return returnValue;
        }

        public T ExecuteScalar<T>(StringBuilder sql)
        {
            return ExecuteScalar<T>(sql.ToString());
        }

        public T ExecuteScalar<T>(string sql)
        {
            T returnValue = default(T);

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                returnValue = ExecuteScalar<T> (myCommand);
            }

            return returnValue;
        }      

        public virtual T ExecuteScalar<T>(IDbCommand dbC)
        {
        	T returnValue = default(T);
            
            object scalarReturnValue = ExecuteScalar(dbC); //previous calls returns null, null != DbNull
            
            // Both null and DBNull.Value yield default(T), so a SQL NULL reads as 0 for T = int
            // and as null for T = int?.
            if(scalarReturnValue != null && scalarReturnValue != DBNull.Value)
			{				
				// Convert.ChangeType cannot target Nullable<>, so it converts to the underlying
				// type and the cast unboxes into T. For example, a long 5 with T = int? becomes
				// int 5, then int? 5. A value with no conversion to that type throws.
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

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                returnValue = ExecuteScalar(connectionString, myCommand);
            }

            return returnValue;
        }

        public static object ExecuteScalar(string connectionString, OdbcCommand odbcC)
        {
            object returnValue = null;

            using (Connector myC = new Connector(connectionString))
            {
                 returnValue = myC.ExecuteScalar(odbcC);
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

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                returnValue = ExecuteScalar<T>(connectionString, myCommand);
            }

            return returnValue;
        }

        public static T ExecuteScalar<T>(string connectionString, OdbcCommand odbcC)
        {
            T returnValue = default(T);

            using (Connector myC = new Connector(connectionString))
            {
                returnValue = myC.ExecuteScalar<T>(odbcC);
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

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                 returnValue = ExecuteNonQuery (myCommand);
            }

            return returnValue;
        }

        public int ExecuteNonQuery(IDbCommand dbC)
        {
            int returnValue = 0;
            OdbcCommand odbcC = dbC as OdbcCommand;
            if (odbcC == null)
            {
                throw new InvalidOperationException("Odbc Connector expects OdbcCommand");
            }
            
            AssignOdbcConnection(odbcC);
            
            returnValue = odbcC.ExecuteNonQuery();
            
            return returnValue;
        }

        public static int ExecuteNonQuery(string connectionString, StringBuilder sql)
        {
            return ExecuteNonQuery(connectionString, sql.ToString());
        }

        public static int ExecuteNonQuery(string connectionString, string sql)
        {
            int result = 0;

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                result = ExecuteNonQuery(connectionString, myCommand);
            }

            return result;
        }

        public static int ExecuteNonQuery(string connectionString, OdbcCommand odbcC)
        {
            int result = 0;

            using (Connector myC = new Connector(connectionString))
            {
             	result = myC.ExecuteNonQuery(odbcC);
            }

            return result;
        }

        public IDataReader ExecuteReader(StringBuilder sql)
        {
            return ExecuteReader(sql.ToString());
        }

        /// <summary>
        /// The caller must close the returned reader. Because this command had no connection of its
        /// own, closing the reader also closes the shared connection.
        /// </summary>
        public IDataReader ExecuteReader(string sql)
        {
            IDataReader returnValue = null;

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                returnValue = ExecuteReader(myCommand);
            }

            return returnValue;
        }

        public IDataReader ExecuteReader(IDbCommand dbC)
        {
            IDataReader returnValue = null;
            OdbcCommand odbcC = dbC as OdbcCommand;
            if (odbcC == null)
            {
                throw new InvalidOperationException("Odbc Connector expects OdbcCommand");
            }
            
            OdbcDataReader Reader = null;
            
            // When the connector attached its own connection, CloseConnection makes closing the
            // reader close that shared connection, and a later call reopens it through
            // AssignOdbcConnection. A caller-supplied connection is not closed by the reader and
            // stays the caller's to close.
            if(AssignOdbcConnection(odbcC))
            {
            	Reader = odbcC.ExecuteReader(CommandBehavior.CloseConnection);
            }
            else
            {
            	Reader = odbcC.ExecuteReader();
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

            using (OdbcCommand myCommand = GetOdbcCommand( sql))
            {
                result = ExecuteReader(connectionString, myCommand);
            }

            return result;
        }

        /// <summary>
        /// The Connector is not disposed once it returns a reader: disposing it would close the
        /// connection under that reader. Closing the reader closes the connection instead.
        /// </summary>
        public static IDataReader ExecuteReader(string connectionString, OdbcCommand odbcC)
        {
			Connector connector = new Connector(connectionString);
			try
			{
				return connector.ExecuteReader(odbcC);
			}
			catch
			{
				// No reader was made to close the connection, so the connector closes it.
				connector.Dispose();
				throw;
			}
        }

        /// <summary>
        /// The command is created with no connection and the default Text command type, which is
        /// why AssignOdbcConnection attaches the shared connection and returns true.
        /// </summary>
        private static OdbcCommand GetOdbcCommand(string sql)
        {
            OdbcCommand odbcC = new OdbcCommand(sql);
            odbcC.CommandText = sql;
            return odbcC;
        }
        
        /// <summary>
        /// Returns true only when it attached the connector's own connection; ExecuteReader uses
        /// this to choose CloseConnection. Any connection the command holds is opened if its Open
        /// bit is clear, so a caller's closed connection is opened here and remains open
        /// afterwards.
        /// </summary>
        private bool AssignOdbcConnection(OdbcCommand dbC)
        {
            bool returnValue = false;
        	if(dbC.Connection == null)
			{
				dbC.Connection = Connection;
				returnValue = true;
			}
			if ((dbC.Connection.State & ConnectionState.Open) != ConnectionState.Open)
            {
                dbC.Connection.Open();
            }
	        return returnValue;
        }
    }
}
