/*
 * Declares one contract for running SQL and getting back a DataTable, a DataSet, a single value
 * (untyped or converted to T), an affected-row count or a reader. Each operation takes the SQL as
 * a StringBuilder or a string, or as a ready command; implementations must also be IDisposable.
 */
using System;
using System.Data;
using System.Text;

namespace TelmeNix.Data
{
	public interface IConnector : IDisposable
	{		
		DataTable GetDataTable(StringBuilder sql);
		DataTable GetDataTable(string sql);
		DataTable GetDataTable(IDbCommand dbC);
		
		DataSet GetDataSet(StringBuilder sql);
		DataSet GetDataSet(string sql);
        DataSet GetDataSet(IDbCommand dbC);
		
		object ExecuteScalar(StringBuilder sql);
		object ExecuteScalar(string sql);
        object ExecuteScalar(IDbCommand dbC);
        
        T ExecuteScalar<T>(StringBuilder sql);
		T ExecuteScalar<T>(string sql);
        T ExecuteScalar<T>(IDbCommand dbC);
		
		int ExecuteNonQuery(StringBuilder sql);
		int ExecuteNonQuery(string sql);
        int ExecuteNonQuery(IDbCommand dbC);
		
		IDataReader ExecuteReader(StringBuilder sql);
		IDataReader ExecuteReader(string sql);
        IDataReader ExecuteReader(IDbCommand dbC);    
	}
}
