/*
 * Reads the Admin's location map, roles, users and user locations from data files in the engine's
 * data directory, taking each file's full path from the configuration that the engine control
 * service returns. GetLocationMap joins the LOCATION table, queried through the ODBC DSN, with the
 * LOCATION_STATE file and pairs each row with a platform location from the Locations API. The role
 * and user methods instead query through the Advantage Connector: GetUserInfo gets its row from
 * RunPribeTiaSqldt and then calls GetLocationsListByUserId, which reads GetLocationsDtByUserId.
 * Most readers swallow query failures and hand back null, while RunPribeTiaSqlbool lets them
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using PribeTia.Data.Sybase;
using PribeTia.ControlService;
using PribeTia.Data;
using SysaRio.Api.DataTransfer;
using DBNull = TelmeNix.DBNull;
using TelmeNix.Text;

namespace PribeTia.Admin.Methods
{
    public class Utils
    {
        public class Location
        {
            /// <summary>
            /// The key of the LOCATION_STATE row, which is null when the location has no state row.
            /// </summary>
            public int? Id { get; set; }
            /// <summary>
            /// Holds LOCATIONUNIQUE from the LOCATION table.
            /// </summary>
            public int MyId { get; set; }
            public string ClientIdentity { get; set; }
            public string LocationName { get; set; }
            public int? SellazaLocationId { get; set; }
            public string SellazaLocationName { get; set; }
            public bool EnableOrderProcessing { get; set; }
        }

        public class UserLocation : Location
        {
            /// <summary>
            /// Hides the inherited Location.MyId. GetLocationsListByUserId sets only this one, so
            /// reading MyId through a Location-typed reference gives 0.
            /// </summary>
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
        /// Returns null when DataDirectory does not exist or the location query throws. If only the
        /// Locations API call fails, every row is still returned, with a null SellazaLocationId and
        /// an empty SellazaLocationName.
        /// </summary>
        public static List<Location> GetLocationMap()
        {
            EngineConfiguration config = null;
            using (EngineControlServiceClient client = EngineControlServiceClient.Create())
            {
                config = client.GetConfiguration();
            }
            DirectoryInfo dInfo = new DirectoryInfo(config.DataDirectory);

            if (dInfo.Exists)
            {
                // The connector is disposed on every path out of this block, including the early
                // return of the sorted list.
                using (TelmeNix.Data.Odbc.Connector connector = new TelmeNix.Data.Odbc.Connector(DbConfiguration.CompulinkDsnConnectionString))
                {
                    FileInfo fInfo = new FileInfo(config.DataDirectory + "\\LOCATION_STATE");
                    StringBuilder sb = new StringBuilder(1024);
                    sb.AppendLine("select");
                    // The case expression turns a missing state row into 0, so such a location is
                    // listed with order processing off.
                    sb.AppendLine("	st.Id, l.LOCATIONUNIQUE, l.LOCATION as ClientIdentity, l.NAME as LocationName, case when st.EnableOrderProcessing is null then 0 else st.EnableOrderProcessing end as EnableOrderProcessing");
                    sb.AppendLine("from");
                    sb.AppendLine("	LOCATION [l]");
                    // The left join keeps every LOCATION row whether or not a state row matches.
                    // The state file is named by its quoted full path.
                    sb.AppendLine("	left join \"{0}\" [st]", fInfo.FullName);
                    sb.AppendLine("		on (l.LOCATIONUNIQUE = st.LOCATIONUNIQUE)");

                    DataTable dt = null;
                    try
                    {
                        dt = connector.GetDataTable(sb);
                    }
                    catch
                    {
                    }

                    // A null table means the query threw, and control falls through to the final
                    // return null.
                    if (dt != null)
                    {
                        // With this empty default, each lookup below finds no match when the API
                        // request fails.
                        LocationResult[] sellazaLocations = new LocationResult[0];
                        try
                        {
                            var response = ApiConnector.Request<LocationResult[]>("Locations/");
                            sellazaLocations = response.Result;
                        }
                        catch
                        {
                        }

                        List<Location> locations = new List<Location>();

                        foreach (DataRow dr in dt.Rows)
                        {
                            int? id = DBNull.ToNullableInt32(dr["Id"]);
                            int locationUnique = DBNull.ToInt32(dr["LOCATIONUNIQUE"]);
                            // Trimmed because the match below compares ClientIdentity exactly,
                            // including any padding.
                            string clientIdentity = DBNull.ToString(dr["ClientIdentity"]).Trim();
                            string locationName = DBNull.ToString(dr["LocationName"]).Trim();
                            // SingleOrDefault throws if two API locations share this
                            // ClientIdentity, and that exception is not caught anywhere in this
                            // method.
                            var sellazaLocation = sellazaLocations.Where(l => l.ClientIdentity == clientIdentity).SingleOrDefault();
                            bool enableOrderProcessing;
                            var enableOrderVal = DBNull.ToNullableBoolean(dr["EnableOrderProcessing"]);
                            // Both null and false become false.
                            enableOrderProcessing = enableOrderVal.HasValue ? enableOrderVal.GetValueOrDefault() : false;

                            // For name "Main" and identity "01", LocationName becomes "Main (01)",
                            // and this text is also the sort key.
                            locations.Add(new Location()
                            {
                                Id = id,
                                MyId = locationUnique,
                                ClientIdentity = clientIdentity,
                                LocationName = string.Format("{0} ({1})", locationName, clientIdentity),
                                SellazaLocationId = (sellazaLocation == null ? (int?)null : sellazaLocation.Id),
                                SellazaLocationName = (sellazaLocation == null ? string.Empty : sellazaLocation.Name),
                                EnableOrderProcessing = enableOrderProcessing
                            });
                        }

                        return (from l in locations orderby l.LocationName select l).ToList();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the query throws. A query that produces no tables also gives null,
        /// through Connector.GetDataTable.
        /// </summary>
        public static DataTable RunPribeTiaSqldt(string sql)
        {
            EngineConfiguration config = null;
            using (var client = EngineControlServiceClient.Create())
                config = client.GetConfiguration();

            using (Connector connector = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                DataTable dt = null;
                try
                {
                    dt = connector.GetDataTable(sql);
                }
                catch { }
                return dt;
            }

        }

        /// <summary>
        /// Always returns true when it returns at all, because query errors reach the caller as
        /// exceptions.
        /// </summary>
        public static bool RunPribeTiaSqlbool(string sql)
        {
            using (Connector connector = new Connector(DbConfiguration.PribeTiaConnectionString))
                connector.ExecuteNonQuery(sql);
            return true;
        }

        /// <summary>
        /// Returns null when the query fails, through RunPribeTiaSqldt.
        /// </summary>
        public static DataTable GetAllRoles()
        {
            EngineConfiguration config = null;
            using (var client = EngineControlServiceClient.Create())
                config = client.GetConfiguration();
            StringBuilder sb = new StringBuilder(1024);
            FileInfo fInfo = new FileInfo(config.DataDirectory + "\\UserRoles");
            sb.AppendLine(" SELECT * FROM  ");
            sb.AppendLine(" \"{0}\"", fInfo.FullName);
            // Only roles with an ID above 1 are returned.
            sb.AppendLine(" WHERE ID > 1");
            return RunPribeTiaSqldt(sb.ToString());
        }

        /// <summary>
        /// Any exception here, such as a null table or an unconvertible column, makes the method
        /// return null. With no matching row, a default UserInfo comes back with UserId 0 and
        /// UserLocations null.
        /// </summary>
        public static UserInfo GetUserInfo(int userId)
        {
            try
            {
                EngineConfiguration config = null;
                using (var client = EngineControlServiceClient.Create())
                    config = client.GetConfiguration();
                UserInfo userInfo = new UserInfo();
                StringBuilder sb = new StringBuilder(1024);
                FileInfo fInfo = new FileInfo(config.DataDirectory + "\\Users");
                sb.AppendLine("select * from ");
                sb.AppendLine("	\"{0}\" [st]", fInfo.FullName);
                // userId is an int, so only digits and a sign can enter the query text.
                sb.AppendLine(" WHERE id = {0} ", userId);

                DataTable dt = Utils.RunPribeTiaSqldt(sb.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    userInfo.UserId = Convert.ToInt32(dr["id"]);
                    userInfo.UserName = dr["username"].ToString();
                    userInfo.UserPassword = dr["userpassword"].ToString();
                    userInfo.RoleId = Convert.ToInt32(dr["roleID"]);
                    userInfo.IsActive = Convert.ToBoolean(dr["IsActive"]);
                    // A failure while loading the locations also makes the whole call return null.
                    userInfo.UserLocations = GetLocationsListByUserId(userId);
                    // Only the first matching row is used.
                    break;
                }

                return userInfo;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The direct casts throw on DBNull or any other column type, and a null table throws as
        /// well.
        /// </summary>
        protected static List<UserLocation> GetLocationsListByUserId(int userId)
        {
            DataTable dt = GetLocationsDtByUserId(userId);
            return
                (from dr in dt.Rows.Cast<DataRow>()
                 select new UserLocation { MyId = (int)dr["LocationId"], UserEnabled = (bool)dr["IsActive"], UserLocationId = (int)dr["Id"] }).ToList();
        }

        /// <summary>
        /// Returns null when the query throws.
        /// </summary>
        protected static DataTable GetLocationsDtByUserId(int userId)
        {
            EngineConfiguration config = null;
            using (var client = EngineControlServiceClient.Create())
                config = client.GetConfiguration();
            using (Connector connector = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                StringBuilder sb = new StringBuilder(1024);
                FileInfo fInfo = new FileInfo(config.DataDirectory + "\\UserLocations");
                sb.AppendLine("select * from ");
                sb.AppendLine(" \"{0}\" [us]", fInfo.FullName);
                sb.AppendLine(" where UserID = {0} ", userId);

                DataTable dt = null;
                try
                {
                    dt = connector.GetDataTable(sb);
                }
                catch { }
                return dt;
            }

        }
    }
}
