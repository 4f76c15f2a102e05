/*
 * Stores and loads saved query text rows in a Queries table under the data directory reported by
 * the engine control service; each row has a type, an insert date and an active flag. Public
 * static methods build SQL text, run it through Utils, and map the returned DataTable rows onto
 * ConnectQuery objects. Every helper opens its own service client to fetch the configuration
 * before building its statement. SaveNewQuery replaces a query: it inserts the new row, reads back
 * its Id as the table's largest Id, and only then deactivates the old row.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.ServiceModel;
using PribeTia.ControlService;
using Newtonsoft.Json;
using TelmeNix.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using System.IO;
using SysaRio.Api.ServiceModel;

namespace PribeTia.Methods.Queries
{
    [Serializable]
    public class ConnectQuery : Response
    {
        public int      Id                  {get; set;}
        public int      TypeId              {get; set;}
        public string   QueryTypeName       {get; set;}
        public string   QueryString         {get; set;}
        public string   InsertDate          {get; set;}
        public bool     IsActive            {get; set;}
        
        public DataTable QueryResults       {get; set;}

        public ConnectQuery()
        {
        }

        /// <summary>
        /// Sets every stored field except QueryTypeName; callers pass 0 as id for rows not yet
        /// inserted, since InsertQuery never writes Id.
        /// </summary>
        public ConnectQuery(int id, int typeId, 
                            string queryString, string InsertDate, bool IsActive)
        {
            this.Id = id;
            this.TypeId = typeId;
            this.QueryString = queryString;
            this.InsertDate = InsertDate;
            this.IsActive = IsActive;
        }

        /// <summary>
        /// Returns null when no active query of the type exists, and throws when more than one
        /// does, because LoadQueryObject uses SingleOrDefault.
        /// </summary>
        public static ConnectQuery GetActiveQueryByType(int typeId)
        {
            return LoadQueryObject(SelectActiveQueryByType(typeId));
        }
        public static ConnectQuery GetQueryById(int queryId)
        {
            return LoadQueryObject(SelectQueryById(queryId));
        }

        public static ConnectQuery SaveNewQuery(ConnectQuery oldQ, int queryTypeId, string newQueryString)
        {
            // The insert date is kept as text in month/day/year form without leading zeros, taken
            // from the local clock.
            string d = DateTime.Now.ToString("M/d/yyyy");
            ConnectQuery q = new ConnectQuery(0, queryTypeId, newQueryString, d, true);
            // The new row is inserted before the old one is deactivated, so for a moment both rows
            // may be active. A null oldQ throws only after the insert has already run.
            q.Id = InsertQuery(q);
            MarkQueryInactive(oldQ.Id);
            return q;
        }
        #region INSERT, UPDATE and DELETE
        private static int InsertQuery(ConnectQuery q)
        {
            PribeTia.ControlService.EngineConfiguration config = null;

            using (EngineControlServiceClient connection = EngineControlServiceClient.Create())
            {
                config  = connection.GetConfiguration();
            }
            
            StringBuilder sql       = new StringBuilder(1024);                      //Set up to build run SQL statement
            // The table is addressed by the full file path of Queries inside the data directory,
            // quoted as an identifier.
            FileInfo      queryInfo  = new FileInfo(config.DataDirectory + @"\Queries");      //Building target connect connection

            // Doubling single quotes keeps the text inside its SQL literal, so O'Brien is written
            // as O''Brien. Null text is stored as an empty string.
            string queryText = (q.QueryString ?? string.Empty).Replace("'", "''");

            sql.AppendLine(" INSERT INTO ");
            sql.AppendLine(" \"{0}\"", queryInfo.FullName); 
            sql.AppendLine(" (TypeID, Query, InsertDate, IsActive) ");
            sql.AppendLine(" VALUES ({0}, '{1}', '{2}' , {3})" , q.TypeId, queryText, q.InsertDate, q.IsActive);
            Utils.RunPribeTiaSqlbool(sql.ToString());

            // The new Id is taken as the largest Id in the table after the insert, not read from
            // the inserted row itself.
            return GetMaxIdFromTable("Queries");
        }

        private static bool MarkQueryInactive(int queryId)
        {
            PribeTia.ControlService.EngineConfiguration config = null;

            using (EngineControlServiceClient connection = EngineControlServiceClient.Create())
            {
                config = connection.GetConfiguration();
            }

            StringBuilder sql = new StringBuilder(1024);                      //Set up to build run SQL statement
            FileInfo queryInfo = new FileInfo(config.DataDirectory + @"\Queries");      //Building target connect connection

            sql.AppendLine(" UPDATE ");
            sql.AppendLine(" \"{0}\"", queryInfo.FullName);
            sql.AppendLine(" SET IsActive = 0");
            sql.AppendLine(" WHERE Id = {0} ", queryId);
            Utils.RunPribeTiaSqlbool(sql.ToString());

            // Always returns true; the outcome of the update is not examined.
            return true;
        }
        #endregion

        #region SELECT
        private static DataTable SelectActiveQueryByType(int queryType)
        {
            PribeTia.ControlService.EngineConfiguration config = null;

            using (EngineControlServiceClient connection = EngineControlServiceClient.Create())
            {
                config = connection.GetConfiguration();
            }

            StringBuilder sql = new StringBuilder(1024);                      //Set up to build run SQL statement
            FileInfo queryInfo = new FileInfo(config.DataDirectory + @"\Queries");      //Building target connect connection

            sql.AppendLine(" SELECT * FROM  ");
            sql.AppendLine(" \"{0}\"", queryInfo.FullName);
            // Restricts the result to rows of the given type that are still active.
            sql.AppendLine(" WHERE IsActive = 1 AND TypeId = {0}", queryType);

            return Utils.RunPribeTiaSqldt(sql.ToString());
        }

        private static DataTable SelectQueryById(int queryId)
        {
            PribeTia.ControlService.EngineConfiguration config = null;

            using (EngineControlServiceClient connection = EngineControlServiceClient.Create())
            {
                config = connection.GetConfiguration();
            }

            StringBuilder sql = new StringBuilder(1024);                      //Set up to build run SQL statement
            FileInfo queryInfo = new FileInfo(config.DataDirectory + @"\Queries");      //Building target connect connection

            sql.AppendLine(" SELECT * FROM  ");
            sql.AppendLine(" \"{0}\"", queryInfo.FullName);
            sql.AppendLine(" WHERE ID = {0}", queryId);

            return Utils.RunPribeTiaSqldt(sql.ToString());
        }
        #endregion

        private static ConnectQuery LoadQueryObject(DataTable dt)
        {
            // Maps each row by column name, reading the Query column into QueryString.
            // SingleOrDefault yields null for an empty table and throws for several rows.
            return dt.AsEnumerable().Select(row => new ConnectQuery
                {
                    Id = row.Field<int>("Id"),
                    TypeId = row.Field<int>("TypeId"),
                    QueryString = row.Field<string>("Query"),
                    InsertDate = row.Field<string>("InsertDate"),
                    IsActive = row.Field<bool>("IsActive"),
                }).SingleOrDefault();
        }

        private static int GetMaxIdFromTable(string table)
        {
            PribeTia.ControlService.EngineConfiguration config = null;

            using (EngineControlServiceClient connection = EngineControlServiceClient.Create())
            {
                config      = connection.GetConfiguration();
            }

            StringBuilder sql        = new StringBuilder(1024);                             //Set up to build run SQL statement
            // Unlike the other helpers, this one takes the table's file name from its argument.
            FileInfo      f          = new FileInfo(config.DataDirectory + @"\" + table);   //Building target connect connection

            sql.AppendLine(" SELECT Max(Id) FROM  ");
            sql.AppendLine(" \"{0}\"", f.FullName);

            DataTable dt = Utils.RunPribeTiaSqldt(sql.ToString());
            // The maximum is read from the column named EXPR. A result table with no rows gives 0.
            return dt.AsEnumerable().Select(row => row.Field<int>("EXPR")).SingleOrDefault();
        }
    }
}
