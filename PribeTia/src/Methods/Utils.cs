/*
 * Static helpers for the engine's users, roles and locations. Each query method first fetches the
 * EngineConfiguration from the control service, then builds SQL that names a file under
 * DataDirectory as its table. It runs the SQL through a connector. Query failures are mostly
 * swallowed and show up as a null DataTable or a null result. GetLocationMap merges the ODBC
 * LOCATION rows with the location list from the API. GetUserInfo combines the Users row with that
 * user's UserLocations rows.
 */
namespace PribeTia.Methods
{
    using PribeTia.ControlService;
    using TelmeNix.Text;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using PribeTia.Data.Sybase;
    using SysaRio.Api.DataTransfer;


    public class Utils
    {
        /// <summary>
        /// One entry of the location map: Id comes from the state file and is null when no state
        /// row exists, while MyId holds LOCATIONUNIQUE.
        /// </summary>
        public class Location
        {
            public int? Id { get; set; }
            public int MyId { get; set; }
            public string ClientIdentity { get; set; }
            public string LocationName { get; set; }
            public int? SellazaLocationId { get; set; }
            public string SellazaLocationName { get; set; }
            public bool EnableOrderProcessing { get; set; }    
        }

        public class UserLocation : Location
        {
            public int MyId { get; set; }
            public int? UserLocationId { get; set; }
            public bool? UserEnabled { get; set; }
            public Location LocationData { get; set; }

        }

        public class UserInfo
        {
            public int UserId { get; set; }
            public string UserName { get; set; }
            public string UserPassword { get; set; }
            public int RoleId { get; set; }
            public bool IsActive { get; set; }
            public List<UserLocation> UserLocations { get; set; }

        }

        /// <summary>
        /// The foreground color is not reset, so later console output keeps it; the timestamp is
        /// UTC.
        /// </summary>
        public static void WriteToConsole( bool success, string message )
        {
            Console.ForegroundColor = (success)?ConsoleColor.DarkGray:ConsoleColor.DarkRed;
            Console.WriteLine( DateTime.UtcNow + ": " + message );
        }

        /// <summary>
        /// For example, "  " gives null, while " a " is returned untrimmed.
        /// </summary>
        public static string NullIfWhiteSpace(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return value;           
        }

        /// <summary>
        /// Returns null when DataDirectory does not exist or the location query throws, otherwise a
        /// list sorted by display name.
        /// </summary>
        public static List<Location> GetLocationMap()
        {
            EngineConfiguration config = null;
            using (var svc = EngineControlServiceClient.Create())
            {
                config = svc.GetConfiguration();
            }
            DirectoryInfo di = new DirectoryInfo(config.DataDirectory);
            if (di.Exists == true)
            {               
                using (var con = new TelmeNix.Data.Odbc.Connector(DbConfiguration.CompulinkDsnConnectionString))
                {
                    FileInfo fi = new FileInfo(config.DataDirectory + "\\LOCATION_STATE");
                    StringBuilder sql = new StringBuilder(1024);
                    sql.AppendLine("select");
                    // The left join leaves st columns null for locations without a state row; the
                    // CASE turns that into 0, and Id stays null.
                    sql.AppendLine("	st.Id, l.LOCATIONUNIQUE, l.LOCATION as ClientIdentity, l.NAME as LocationName, case when st.EnableOrderProcessing is null then 0 else st.EnableOrderProcessing end as EnableOrderProcessing");
                    sql.AppendLine("from");
                    sql.AppendLine("	LOCATION [l]");
                    // The quoted table name is the full path of the LOCATION_STATE file.
                    sql.AppendLine("	left join \"{0}\" [st]", fi.FullName);
                    sql.AppendLine("		on (l.LOCATIONUNIQUE = st.LOCATIONUNIQUE)");

                    DataTable dt = null;
                    try
                    {
                        dt = con.GetDataTable(sql);
                    }
                    catch
                    {
                    }
                    if (dt != null)
                    {
                        // The empty default keeps the loop working when the API call fails; every
                        // location then gets a null SellazaLocationId and an empty name.
                        LocationResult[] locations = new LocationResult[0];
                        try
                        {
                            BasicResponse<LocationResult[]> response = ApiConnector.Request<LocationResult[]>("Locations/");
                            locations = response.Result;
                        }
                        catch
                        {
                        }

                        var locs = new List<Location>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            var myId = TelmeNix.DBNull.ToNullableInt32(dr["Id"]);
                            var id = TelmeNix.DBNull.ToInt32(dr["LOCATIONUNIQUE"]);
                            string clientIdentity = TelmeNix.DBNull.ToString(dr["ClientIdentity"]).Trim();
                            string locationName = TelmeNix.DBNull.ToString(dr["LocationName"]).Trim();
                            // The match uses the trimmed ClientIdentity, and SingleOrDefault
                            // throws if two API locations share it, which nothing here catches.
                            LocationResult sellazaLocation = locations.SingleOrDefault(l => l.ClientIdentity == clientIdentity);
                            var enabled = TelmeNix.DBNull.ToNullableBoolean(dr["EnableOrderProcessing"]);
                            var bEnabled = enabled.HasValue ? enabled.Value : false;
                            // For example, name "Main" and identity "01" give the display name
                            // "Main (01)", which is also the sort key.
                            var loc = new Location { Id = myId, MyId = id, ClientIdentity = clientIdentity, LocationName = String.Format("{0} ({1})", locationName, clientIdentity) };
                            loc.SellazaLocationId = sellazaLocation != null ? sellazaLocation.Id : (int?)null;
                            loc.SellazaLocationName = sellazaLocation == null ? string.Empty : sellazaLocation.Name;
                            loc.EnableOrderProcessing = bEnabled;
                            locs.Add(loc);

                        }
                        return locs.OrderBy(l => l.LocationName).ToList();
                    }
                }
            }
            return null;
        }

        #region CLXDB_CALLS
        public static DataTable RunPribeTiaSqldt(string sql)
        {
            EngineConfiguration config = null;
            using (var svc = EngineControlServiceClient.Create())
            {
                                config = svc.GetConfiguration();
            }

            // Returns null rather than throwing when the query fails, so callers must check the
            // result.
            using (var con = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                DataTable dt = null;
                try
                {
                    dt = con.GetDataTable(sql);
                }
                catch
                {

                }
                return dt;
            }
        }

        /// <summary>
        /// Exceptions from ExecuteNonQuery propagate, so true only means the statement ran without
        /// throwing; false is never returned.
        /// </summary>
        public static bool RunPribeTiaSqlbool(string sql)
        {
            using (var con = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                con.ExecuteNonQuery(sql);                
            }
            return true;
        }

        #endregion

        #region USER_AND_ROLES

        /// <summary>
        /// Returns every role row with ID above 1, so with IDs 1, 2 and 3 only 2 and 3 come back;
        /// it returns null if the query fails.
        /// </summary>
        public static DataTable GetAllRoles()
        {
            EngineConfiguration config = null;
            using (var svc = EngineControlServiceClient.Create())
            {
                                config = svc.GetConfiguration();
            }

            StringBuilder sql = new StringBuilder(1024);
            FileInfo fi = new FileInfo(config.DataDirectory + "\\UserRoles");

            sql.AppendLine(" SELECT * FROM  ");
            sql.AppendLine(@" ""{0}""", fi.FullName);
            sql.AppendLine(" WHERE ID > 1");

            return RunPribeTiaSqldt(sql.ToString());
        }

        /// <summary>
        /// Returns null on any exception, including a null table, a failed conversion or a failed
        /// location lookup. If no row matches, it returns an empty UserInfo with UserId 0.
        /// </summary>
        public static UserInfo GetUserInfo(int userId)
        {
            try
            {
                EngineConfiguration config = null;
                using (var svc = EngineControlServiceClient.Create())
                {
                                    config = svc.GetConfiguration();
                }

                UserInfo uInfo = new UserInfo();
                StringBuilder sql = new StringBuilder(1024);
                FileInfo fi = new FileInfo(config.DataDirectory + "\\Users");

                sql.AppendLine("select * from ");
                sql.AppendLine(@"	""{0}"" [st]", fi.FullName);
                // userId is an int, so the formatted WHERE clause holds only digits.
                sql.AppendLine(" WHERE id = {0} ", userId);
                DataTable dt = RunPribeTiaSqldt(sql.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    uInfo.UserId = Convert.ToInt32(dr["id"]);
                    uInfo.UserName = dr["username"].ToString();
                    uInfo.UserPassword = dr["userpassword"].ToString();
                    uInfo.RoleId = Convert.ToInt32(dr["roleID"]);
                    uInfo.IsActive = Convert.ToBoolean(dr["IsActive"]);
                    // Issues a second query for the user's locations.
                    uInfo.UserLocations = GetLocationsListByUserId(userId);
                    break;//should only be one row
                }
                return uInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The (int) and (bool) casts unbox directly, so a DBNull or a different column type
        /// throws. A null table from the query also throws, and GetUserInfo turns both into null.
        /// LocationData and the inherited Location fields stay unset.
        /// </summary>
        protected static List<UserLocation> GetLocationsListByUserId(int userId)
        {
            var dt = GetLocationsDtByUserId(userId);
            return dt.Rows.Cast<DataRow>().Select(dr => new UserLocation { 
                MyId = (int)dr["LocationId"], 
                UserEnabled = (bool)dr["IsActive"], 
                UserLocationId = (int)dr["Id"] }).ToList();
        }

        /// <summary>
        /// Selects all UserLocations rows whose UserID equals userId, and returns null if the query
        /// throws.
        /// </summary>
        protected static DataTable GetLocationsDtByUserId(int userId)
        {
            EngineConfiguration config = null;
            using (var svc = EngineControlServiceClient.Create())
            {
                                config = svc.GetConfiguration();
            }

            using (var con = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                StringBuilder sql = new StringBuilder(1024);
                FileInfo fi = new FileInfo(config.DataDirectory + "\\UserLocations");
                sql.AppendLine("select * from ");
                sql.AppendLine(@" ""{0}"" [us]", fi.FullName);
                sql.AppendLine(" where UserID = {0} ", userId);

                DataTable dt = null;
                try
                {
                    dt = con.GetDataTable(sql);
                }
                catch
                {

                }
                return dt;
            }
        }

        #endregion
    }
}
