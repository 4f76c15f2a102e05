/*
 * Runs the engine's data access, lab API calls and order processing against the live services that
 * StandInFixture starts, and checks the results in the engine's state tables, the practice
 * database and the lab API. Every test shares one fixture and one database, so tests that touch an
 * order call Resend first to clear what earlier tests left behind. Processing an order takes a
 * fixed sequence of calls: Resend, MarkedForPickup, GetStateId, then ProcessOrder or SetOrderState
 * with the state id. Failures are read back from the ProcessingState and LastResult columns rather
 * than caught as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PribeTia.Data.Sybase;
using PribeTia.Methods;
using PribeTia.Methods.Queries;
using PribeTia.Models;
using SysaRio.Api.DataTransfer;
using Xunit;

namespace PribeTia.Tests
{
    /// <summary>
    /// Joining the named collection makes xUnit pass in the one shared StandInFixture and keeps
    /// these tests from running in parallel with other classes in the collection.
    /// </summary>
    [Collection("Stand-ins")]
    public class EngineTests
    {
        private readonly StandInFixture _run;

        public EngineTests(StandInFixture run)
        {
            _run = run;
        }

        /// <summary>
        /// Builds the table file path the engine methods take; DataDirectory already ends with a
        /// slash, so the name is appended after one more separator.
        /// </summary>
        private FileInfo Table(string name)
        {
            return new FileInfo(_run.DataDirectory + "\\" + name);
        }

        [Fact]
        public void LocationsJoinTheEngineStateByFullPath()
        {
            // Only location "01" is enabled in the state table, so it is the only code returned.
            Assert.Equal(new[] { "01" }, Location.GetEnabledLocations(Table("LOCATION_STATE")));
            // The map has two locations: the first is enabled for order processing and the second
            // is not, and they map to lab location ids 1 and 2 in that order.
            var map = Utils.GetLocationMap();
            Assert.Equal(new[] { true, false }, map.Select(l => l.EnableOrderProcessing));
            Assert.Equal(new int?[] { 1, 2 }, map.Select(l => l.SellazaLocationId));
        }

        [Fact]
        public void OrderStateIsMarkedAndSetWithParameters()
        {
            // Deleting the state row makes 102 appear again among the orders to process.
            _run.Resend(102);
            Assert.Contains(102, Order.ListOfOrdersToProcess(new[] { "01" }, Table("LENS_RX_STATE")).Rows.Cast<DataRow>().Select(r => TelmeNix.DBNull.ToInt32(r["LENSUNIQUE"])));
            Order.MarkedForPickup(102);
            // A second mark must not add a row; the count check below proves that exactly one
            // state row exists.
            Order.MarkedForPickup(102);
            int? id = Order.GetStateId(102);
            // The message holds an apostrophe and a colon, which would break the statement or be
            // read as a named parameter if it were pasted into the SQL text rather than bound.
            Order.SetOrderState(id, ProcessingState.Error, "it's: broken");
            Assert.Equal(1, _run.Sql("select count(*) from LENS_RX_STATE where LENSUNIQUE = 102"));
            // Reads the same table through its quoted full file path, which shows that the row is
            // stored in the LENS_RX_STATE file under the data directory.
            Assert.Equal("it's: broken", _run.Sql("select LastResult from \"" + _run.DataDirectory + "LENS_RX_STATE\" where Id = " + id));
            // Once the order is in the Error state, it is no longer listed for processing.
            Assert.DoesNotContain(102, Order.ListOfOrdersToProcess(new[] { "01" }, Table("LENS_RX_STATE")).Rows.Cast<DataRow>().Select(r => TelmeNix.DBNull.ToInt32(r["LENSUNIQUE"])));
        }

        [Fact]
        public void DsnTakesNamedParametersAndReadsBooleans()
        {
            // The ':x' inside the string literal must stay text; only :code and :other outside
            // quotes are bound as parameters.
            var command = new OdbcCommand("select st.EnableOrderProcessing from LOCATION [l] join \"" + _run.DataDirectory + "LOCATION_STATE\" [st] on (l.LOCATIONUNIQUE = st.LOCATIONUNIQUE) where l.LOCATION = :code and ':x' <> :other");
            command.Parameters.AddWithValue(":code", "01");
            command.Parameters.AddWithValue(":other", "y");
            using (var connector = new TelmeNix.Data.Odbc.Connector(DbConfiguration.CompulinkDsnConnectionString))
                Assert.Equal(true, connector.GetDataTable(command).Rows[0][0]);
            // The generic overload converts the count to int?; the sample data holds two
            // locations.
            Assert.Equal((int?)2, TelmeNix.Data.Odbc.Connector.ExecuteScalar<int?>(DbConfiguration.CompulinkDsnConnectionString, "select count(*) from LOCATION"));
        }

        [Fact]
        public void AdminUserInfoReadsTypedValues()
        {
            var user = Admin.Methods.Utils.GetUserInfo(1);
            Assert.Equal("SuperAdmin", user.UserName);
            Assert.True(user.IsActive);
            Assert.Empty(user.UserLocations);
        }

        [Fact]
        public void RestApiAnswersKeyLookups()
        {
            // Looks up a row by its key in parentheses, and on the next line by a named key
            // expression; results are read through the dynamic d.results array.
            var response = AdsConnector.MakeAdsCall(new AdsConnector { UrlParms = "LENS_RX(101)" });
            Assert.Equal("AcuToric", (string)response.ParsedResult.d.results[0].R_NAME);
            Assert.Equal("Smith", (string)AdsConnector.MakeAdsCall(new AdsConnector { UrlParms = "DOCTOR(id = 'JSMITH')" }).ParsedResult.d.results[0].LAST);
        }

        [Fact]
        public void ApiConnectorReadsTheEnvelope()
        {
            // The lab service returns both locations inside its response envelope, and Result
            // unwraps them.
            Assert.Equal(2, ApiConnector.Request<LocationResult[]>("Locations/").Result.Length);
            var person = new PersonRequest { FirstName = "Grace", LastName = "Hopper", DateOfBirth = new DateTime(1970, 12, 9, 0, 0, 0, DateTimeKind.Utc) };
            var again = ApiConnector.Request<int>("People/", System.Net.Http.HttpMethod.Post, person, false);
            // A second post of the same person comes back as Informational with group "PPL", not
            // as an error; the detail is 1L because Json.NET reads JSON integers into object slots
            // as Int64.
            Assert.Equal(new object[] { StatusCode.Informational, "PPL", 1L }, new object[] { again.StatusCode, again.StatusGroup, again.Details[0] });
            var error = Assert.Throws<ApiCallException>(() => ApiConnector.Request<object>("Nothing/"));
            // An unknown resource raises ApiCallException, whose message is built from the status
            // group, the code and the service's text.
            Assert.Equal("StatusCode NF/0404: Resource Nothing/ was not found", error.Message);

            var configuration = _run.Control.GetConfiguration();
            Guid? key = configuration.ApiKey;
            // A random key is saved into the engine configuration so that every request is refused
            // with an AUTH/0401 status.
            configuration.ApiKey = Guid.NewGuid();
            _run.Control.SetConfiguration(configuration);
            try
            {
                Assert.StartsWith("StatusCode AUTH/0401", Assert.Throws<ApiCallException>(() => ApiConnector.Request<object>("Locations/")).Message);
            }
            finally
            {
                // Restores the original key even if the assertion fails, because every later test
                // in the shared fixture depends on it.
                configuration.ApiKey = key;
                _run.Control.SetConfiguration(configuration);
            }
        }

        [Fact]
        public void ProcessOrderSendsTheValidOrder()
        {
            // Sent twice: the second order reuses the patient's shipping address and leaves its lines as they were.
            Order order = null;
            int? id = null;
            var shipTo = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                // Clears both the state row and LABORDER so that order 101 is picked up and sent
                // as new on each pass.
                _run.Resend(101);
                Order.MarkedForPickup(101);
                id = Order.GetStateId(101);
                order = Order.ProcessOrder(id, 1, 101, 1, 5001);
                Assert.NotNull(order);
                // Records the ship-to address of each new order header so the two passes can be
                // compared below.
                shipTo.Add((int)ApiConnector.Request<JObject>("OrderHeaders/" + order.NewOrderId + "/").Result["ShipToAddressId"]);
            }
            Assert.Equal(shipTo[0], shipTo[1]);
            var lines = ApiConnector.Request<JObject>("Addresses/" + shipTo[0] + "/").Result["Lines"].Select(l => (string)l);
            // The address lines must not have been duplicated when the second order reused the
            // address.
            Assert.Equal(lines.Distinct(), lines);
            // State 0 is stored after a successful send.
            Assert.Equal(0, _run.Sql("select ProcessingState from LENS_RX_STATE where Id = " + id));
            // The lab's new order id is written back into the practice database's LABORDER column.
            Assert.Equal(order.NewOrderId.ToString(), TelmeNix.Data.Odbc.Connector.ExecuteScalar(DbConfiguration.CompulinkDsnConnectionString, "select LABORDER from LENS_RX where LENSUNIQUE = 101"));
            // Reads what the lab service holds: the header marked Processed, two lines with
            // quantity 2 each, and the order note.
            var held = ApiConnector.Request<JObject>("Held/").Result;
            var header = held["OrderHeaders"].Single(h => (int)h["Id"] == order.NewOrderId);
            Assert.True((bool)header["Processed"]);
            Assert.Equal(new[] { 2, 2 }, held["OrderLines"].Where(l => (int?)l["OrderHeaderId"] == order.NewOrderId).Select(l => (int)l["QuantityOrdered"]));
            Assert.Equal("Please rush", (string)held["OrderNotes"].Single(n => (int?)n["OrderId"] == order.NewOrderId)["Content"]);
        }

        [Fact]
        public void ProcessOrderRecordsValidationErrors()
        {
            _run.Resend(102);
            Order.MarkedForPickup(102);
            int? id = Order.GetStateId(102);
            // Order 102 fails validation, so ProcessOrder returns null and stores state 3 with a
            // JSON array of the messages.
            Assert.Null(Order.ProcessOrder(id, 2, 102, 2, 5002));
            Assert.Equal(3, _run.Sql("select ProcessingState from LENS_RX_STATE where Id = " + id));
            Assert.Equal("[\"BaseCurve specified is invalid\"]", _run.Sql("select LastResult from LENS_RX_STATE where Id = " + id));

            // The lab takes the order but the practice database refuses its number.
            _run.Resend(101);
            Order.MarkedForPickup(101);
            id = Order.GetStateId(101);
            // A SQLite trigger rejects any update to LABORDER, so the order reaches the lab but
            // its number cannot be stored back.
            TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(DbConfiguration.CompulinkDsnConnectionString, "create trigger NoOrderNumber before update of LABORDER on LENS_RX begin select raise(fail, 'read-only'); end");
            try
            {
                Assert.Null(Order.ProcessOrder(id, 1, 101, 1, 5001));
            }
            finally
            {
                // The trigger is dropped in finally so that later tests can write LABORDER again.
                TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(DbConfiguration.CompulinkDsnConnectionString, "drop trigger NoOrderNumber");
            }
            Assert.Equal(3, _run.Sql("select ProcessingState from LENS_RX_STATE where Id = " + id));
            // The failure is recorded in the same state and column as a validation error.
            Assert.Contains("LABORDER could not be written", (string)_run.Sql("select LastResult from LENS_RX_STATE where Id = " + id));
        }

        /// <summary>
        /// Builds a dynamic row shaped like a LENS_RX result, with 2 boxes, power -1.25 and no
        /// diameter, and turns it into the right-eye ("OD") line; a blank add or multifocal means
        /// none was given.
        /// </summary>
        private static OrderLine Line(string product, object baseCurve, object cylinder, object axis, string add = "", string multifocal = "")
        {
            dynamic row = JObject.FromObject(new Dictionary<string, object> { { "R_NAME", product }, { "R_BOXES", 2 }, { "R_BC", baseCurve }, { "R_DIA", null },
                { "R_POWER", -1.25 }, { "R_CYL", cylinder }, { "R_AXIS", axis }, { "R_ADD", add }, { "R_ADDDESC", multifocal }, { "R_COLOR", "" } });
            return OrderLine.PopulateLineData(row, "OD");
        }

        /// <summary>
        /// Matches the validation exception by type name and reads its Details property by
        /// reflection, so the test never refers to the exception type directly.
        /// </summary>
        private static string[] Errors(Action line)
        {
            Exception error = Assert.ThrowsAny<Exception>(line);
            Assert.Equal("BasicValidationException", error.GetType().Name);
            return ((IEnumerable<string>)error.GetType().GetProperty("Details").GetValue(error)).ToArray();
        }

        [Fact]
        public void LineValidationDefaultsSingleValuesAndChecksBothSides()
        {
            // With no base curve or diameter given, the product's single catalogue values 8.6 and
            // 14.5 are filled in.
            OrderLine toric = Line("AcuToric", null, -1.25, 90);
            Assert.Equal(new decimal?[] { 8.6m, 14.5m }, new[] { toric.BaseCurve, toric.Diameter });
            Assert.NotNull(toric.RxId);
            // Quantity comes from R_BOXES, which Line always sets to 2.
            Assert.Equal(2, toric.Quantity);
            // A toric product without a cylinder or an axis reports both problems at once.
            Assert.Equal(new[] { "Cylinder specified is invalid", "Axis specified is invalid" }, Errors(() => Line("AcuToric", 8.6, null, null)));
            // Errors are collected rather than stopping at the first: a missing base curve with
            // several choices is reported together with the cylinder and axis the product refuses.
            Assert.Equal(new[] { "BaseCurve not specified and more than one BaseCurve exists", "Cylinder specified is invalid", "Axis specified is invalid" },
                Errors(() => Line("DailySphere", null, -1.25, 90)));
        }

        [Fact]
        public void LineValidationMapsNamesByPrefix()
        {
            // Abbreviated inputs are matched by prefix: "hi" becomes "High" and "center d" becomes
            // "Center Distance".
            OrderLine multifocal = Line("Multifocal", null, null, null, "hi", "center d");
            Assert.Equal("High", multifocal.AddPowerName);
            Assert.Equal("Center Distance", multifocal.MultiFocalName);
            // "Mid" matches no add power, and a blank multifocal is rejected for a multifocal
            // product.
            Assert.Equal(new[] { "AddPower specified is invalid", "multifocal specified is invalid" }, Errors(() => Line("Multifocal", null, null, null, "Mid", "")));
            // An add power on a product that takes none is invalid.
            Assert.Equal(new[] { "AddPower specified is invalid" }, Errors(() => Line("DailySphere", 8.5, null, null, "+2.00")));
        }

        [Fact]
        public void SavedQueriesReplaceTheActiveOne()
        {
            // Saving a query of type 2 deactivates the one passed in and returns the new active
            // one.
            var first = ConnectQuery.SaveNewQuery(new ConnectQuery(), 2, "select 'a' from LENS_RX");
            var second = ConnectQuery.SaveNewQuery(first, 2, "select 'b' from LENS_RX");
            Assert.Equal(second.Id, ConnectQuery.GetActiveQueryByType(2).Id);
            Assert.Equal("select 'b' from LENS_RX", ConnectQuery.GetActiveQueryByType(2).QueryString);
            // The replaced query is still stored but is no longer active.
            Assert.False(ConnectQuery.GetQueryById(first.Id).IsActive);
        }
    }
}
