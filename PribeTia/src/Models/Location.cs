/*
 * Builds a Location for an originating location id by combining an address from one remote service
 * with account and address data from an API. It also lists the locations enabled for order
 * processing by querying a database join. PopulateLocationABCD first reads the address through
 * GetLocationAsDynamic, then calls GetSellazaLocationData, and then passes the id from that call
 * to GetLocationAddresses. The address fields are read by column names held in a mapper rather
 * than by fixed names.
 */
using PribeTia.Methods;
using TelmeNix;
using TelmeNix.Data.Odbc;
using TelmeNix.Text;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using SysaRio.Api.DataTransfer;
using DBNull = TelmeNix.DBNull;

namespace PribeTia.Models
{
    public class Location
    {
        public string OriginatingLocationId { get; set; }
        public int LocationId { get; set; }
        public Address LocationAddress { get; set; }
        public int OriginatingAccountNumber { get; set; }
        public int RecipientAccountNumber { get; set; }
        public AddressResult[] SellazaAddressResults { get; set; }

        public static Location PopulateLocationABCD(string myOriginatingLocationId)
        {
            // The mapper turns each address key into the column name of the result record; ?.Value
            // passes null as the index when the mapper has no entry for a key.
            Mapper m = Mapper.GetMapperByMod(MapperModule.ShipToLoc);

            /* We need to go get data from ABCD - So that we know where to route the order */

            dynamic AbcdLocationResult = GetLocationAsDynamic(myOriginatingLocationId);

            Location toReturn = new Location()
            {
                OriginatingLocationId = myOriginatingLocationId,
                LocationAddress = Address.BuildAddress(
                    DBNull.ToString(AbcdLocationResult[m.Columns.FirstOrDefault(t => t.Key == "Address1")?.Value]),
                    "",
                    DBNull.ToString(AbcdLocationResult[m.Columns.FirstOrDefault(t => t.Key == "City")?.Value]),
                    DBNull.ToString(AbcdLocationResult[m.Columns.FirstOrDefault(t => t.Key == "State")?.Value]),
                    DBNull.ToString(AbcdLocationResult[m.Columns.FirstOrDefault(t => t.Key == "Zip")?.Value])),
            };

            // This lookup must run before GetLocationAddresses, because its Id is the key for the
            // address request.
            BasicResponse<LocationResult> SellazaLocationInfo = GetSellazaLocationData(myOriginatingLocationId);

            var locationAccountInformation = (LocationRequest)SellazaLocationInfo.Result;

            toReturn.LocationId = SellazaLocationInfo.Result.Id;
            // The originating and recipient account numbers are both set from the same
            // AccountNumber.
            toReturn.OriginatingAccountNumber = locationAccountInformation.AccountNumber;
            toReturn.RecipientAccountNumber = locationAccountInformation.AccountNumber;
            toReturn.SellazaAddressResults = GetLocationAddresses(toReturn.LocationId);

            return toReturn;
        }

        private static dynamic GetLocationAsDynamic(string myOriginatingLocationId)
        {
            // The id is trimmed and wrapped as LOCATION(id) to form the request parameter.
            AdsConnector connectionDetails = new AdsConnector
            {
                UrlParms = "LOCATION(" + myOriginatingLocationId.Trim() + ")",
            };

            AdsResponse adsResponse = AdsConnector.MakeAdsCall(connectionDetails);

            // Only the first record of the parsed results is used.
            return adsResponse.ParsedResult.d.results[0];
        }

        private static BasicResponse<LocationResult> GetSellazaLocationData(string myOriginatingLocationId)
        {
            // The id is URL-encoded because it goes into a query string.
            return ApiConnector.Request<LocationResult>($"Locations/?myId={HttpUtility.UrlEncode(myOriginatingLocationId)}");
        }

        public static AddressResult[] GetLocationAddresses(int locationId)
        {
            var response = ApiConnector.Request<AddressResult[]>($"Locations/{locationId}/Addresses/");

            return response.Result;
        }

        /// <summary>
        /// Joins LOCATION to the file named by locationState on LOCATIONUNIQUE and keeps rows with
        /// EnableOrderProcessing = 1; blank or whitespace LOCATION values are dropped.
        /// </summary>
        public static string[] GetEnabledLocations(FileInfo locationState)
        {
            StringBuilder sql = new StringBuilder(1024);
            sql.AppendLine("select");
            sql.AppendLine("	l.LOCATION, st.EnableOrderProcessing");
            sql.AppendLine("from");
            sql.AppendLine("	LOCATION [l]");
            // The file's full path is quoted and used as the table name.
            sql.AppendLine("	join \"{0}\" [st]", locationState.FullName);
            sql.AppendLine("		on (l.LOCATIONUNIQUE = st.LOCATIONUNIQUE)");
            sql.AppendLine("where");
            sql.AppendLine("	st.EnableOrderProcessing = 1");

            DataTable dt = Connector.GetDataTable(Data.Sybase.DbConfiguration.CompulinkDsnConnectionString, sql);

            var selected = dt.Rows.Cast<DataRow>()
                .Select(l => DBNull.ToString(l["LOCATION"]))
                .Where(l => !string.IsNullOrWhiteSpace(l))
                .ToArray();

            // When no location qualifies, an array holding one empty string is returned, so the
            // result always has at least one element.
            if (selected.Length == 0)
            {
                selected = new string[] { string.Empty };
            }

            Log4Net.LogDebug(selected.ToJson());

            return selected;
        }
    }
}
