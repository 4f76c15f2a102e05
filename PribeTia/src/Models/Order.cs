/*
 * Sends one contact-lens prescription from the practice's LENS_RX table to a remote ordering API
 * and tracks its progress in a separate LENS_RX_STATE table. ListOfOrdersToProcess picks
 * prescriptions that have no processing state yet, and MarkedForPickup gives each one a fresh
 * state row. ProcessOrder then gathers the row's data, posts an order header, and runs the
 * shipping, phone, line, note, exam and prescription calls in a fixed order, since later calls
 * need ids returned by earlier ones. The state row goes from Transmitting to Success or Error,
 * with the serialized exception saved as LastResult on failure.
 */
using PribeTia.Data.Sybase;
using PribeTia.Methods;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using SysaRio.Api.DataTransfer;
using TelmeNix.Text;
using Advantage.Data.Provider;
using TelmeNix;

namespace PribeTia.Models
{
    /// <summary>
    /// Holds the practice keys an order is built from, together with the objects and remote ids
    /// created while it is transmitted; NewOrderId stays zero until SendOrderHeaderRequest returns.
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Id of the LENS_RX_STATE row; while it is null SetOrderState does nothing, so
        /// ProcessOrder looks it up by LensUnique when the caller passes none.
        /// </summary>
        public int? StateId { get; set; }
        public int? BillUnique { get; set; }
        public int LensUnique { get; set; }
        public int PatUnique { get; set; }
        public int JobUnique { get; set; }
        /// <summary>
        /// Text read from the LENS_RX row through the header mapper and handed to
        /// Exam.PostSellazaExam to create the remote exam.
        /// </summary>
        public string ExamDate { get; set; }
        public string LocationId { get; set; }
        public bool ShipToPat { get; set; }
        /// <summary>
        /// Id returned by the OrderHeaders POST; the shipping address, line, note and LABORDER
        /// steps all key on it.
        /// </summary>
        public int NewOrderId { get; set; }
        public Patient Patient { get; set; }
        public Location Location { get; set; }
        /// <summary>
        /// Built from the same LENS_RX row as OdLine, told apart only by the "OS" or "OD" side key
        /// passed to PopulateLineData.
        /// </summary>
        public OrderLine OsLine { get; set; }
        public OrderLine OdLine { get; set; }
        public Exam OrderExam { get; set; }
        public Doctor PatientDoctor { get; set; }
        public Shipping OrderShipping { get; set; }
        public string Note { get; set; }

        #region CommandCenter

        /// <summary>
        /// Returns the finished order, or null after any exception once the failure is logged and
        /// recorded. The steps must run in this order: the header needs the patient, location and
        /// shipping built by GetOrderData, and every later call uses NewOrderId or NewExamId.
        /// </summary>
        public static Order ProcessOrder(int? stateId, int? billUnique, int lensUnique, int patUnique, int jobUnique)
        {
            try
            {
                Order order = Order.GetOrderData(stateId, billUnique, lensUnique, patUnique, jobUnique);
                // A null StateId from the caller is resolved here, so the final Success write has
                // a row to update.
                order.StateId = order.StateId ?? Order.GetLensRxStateId(order.LensUnique);
                order.NewOrderId = SendOrderHeaderRequest(order);
                Shipping.SetShipToAddress(order.NewOrderId, order.OrderShipping.ShippingAddressId);
                Phone.SavePhones(order);
                OrderLine.DoLineWork(order);
                // An empty note skips both the note creation and the link to the order.
                if (order.Note != "")
                {
                    OrderNote orderNote = OrderNote.PopulateOrderNote(order.Note);
                    OrderNote.OrderNoteLink(order.NewOrderId, orderNote.NewOrderNoteId);
                }
                Exam.SetExamPatientAndDoctor(order.OrderExam.NewExamId, order.Patient.NewPatientId, order.PatientDoctor.ProvUnique);
                Log4Net.LogDebug("Patient Id is :" + order.Patient.NewPatientId);
                Log4Net.LogDebug("Doctor Id is :" + order.PatientDoctor.ProvUnique);
                Exam.SetExamPrescription(order.OrderExam.NewExamId, order.OdLine, order.OsLine);
                // Writing LABORDER is the step that takes the prescription out of
                // ListOfOrdersToProcess, so a failure here is thrown and ends as Error even though
                // the remote order already exists.
                if (!Order.UpdateLensRxWithOrderNumber(order.LensUnique, order.NewOrderId, order.StateId))
                    throw new InvalidOperationException(string.Format("Order #{0} was sent, but LABORDER could not be written for LENSUNIQUE {1}", order.NewOrderId, order.LensUnique));
                Order.SetOrderState(order.StateId, ProcessingState.Success, string.Empty);

                Utils.WriteToConsole(true, string.Format("Order transmitted successfully; Order #{0}", order.NewOrderId));

                return order;
            }
            catch (BasicValidationException bex)
            {
                // Only the validation details are serialized and stored, which keeps LastResult to
                // the fields the API rejected rather than a whole exception.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(bex.Details);
                Order.ProcessExceptionForOrder(stateId, lensUnique, json);
                Log4Net.LogDebug(json);
                return null;
            }
            catch (Exception ex)
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(ex);
                Order.ProcessExceptionForOrder(stateId, lensUnique, json);
                return null;
            }
        }



        /// <summary>
        /// Sets the state to Transmitting before any remote call, so a crash mid-way leaves a
        /// visible Transmitting row until the catch in ProcessOrder writes Error.
        /// </summary>
        private static Order GetOrderData(int? stateId, int? billUnique, int lensUnique, int patUnique, int jobUnique)
        {
            Order.SetOrderState(stateId, ProcessingState.Transmitting, "");
            Mapper orderHeaderMapper = Mapper.GetMapperByMod(MapperModule.OrderHeader);
            dynamic OrderAsDynamic = GetOrderAsDynamic(lensUnique);
            var osLine = OrderLine.PopulateLineData(OrderAsDynamic, "OS");
            var odLine = OrderLine.PopulateLineData(OrderAsDynamic, "OD");
            Patient patient = Patient.PopulatePatient(patUnique);
            // Each header field is read by asking the OrderHeader mapper for the column name
            // stored under a logical key such as "LocationId" and then reading that column from
            // the LENS_RX row.
            var location = Location.PopulateLocationABCD(TelmeNix.DBNull.ToString(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "LocationId")?.Value]));
            var note = TelmeNix.DBNull.ToString(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "OrderNote")?.Value]);
            Order order = new Order
            {
                StateId = stateId,
                BillUnique = billUnique,
                LensUnique = lensUnique,
                PatUnique = patUnique,
                JobUnique = jobUnique,
                ExamDate = TelmeNix.DBNull.ToString(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "ExamDate")?.Value]),
                LocationId = TelmeNix.DBNull.ToString(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "LocationId")?.Value]),
                ShipToPat = TelmeNix.DBNull.ToBoolean(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "SHIPTOPAT")?.Value]),
                Patient = patient,
                Location = location,
                OsLine = osLine,
                OdLine = odLine,
                Note = note
            };
            Log4Net.LogDebug("Location Id" + order.Location.LocationId);
            string doctorId = patient.DoctorId;
            Log4Net.LogDebug("Input Doctor Id" + doctorId);
            // Any exception while reading DoctorOverride is swallowed, so the patient's own doctor
            // id is kept; a non-empty override replaces it.
            try
            {
                var docId = TelmeNix.DBNull.ToString(OrderAsDynamic[orderHeaderMapper.Columns.FirstOrDefault(t => t.Key == "DoctorOverride")?.Value]);
                if (docId != string.Empty)
                {
                    doctorId = docId;
                }

                Log4Net.LogDebug("Override Doctor Id :" + doctorId);
            }
            catch { }

            // Shipping is built last because PopulateShipping takes the whole order and can use
            // the patient, location and ShipToPat already set above.
            order.PatientDoctor = Doctor.PopulateDoctor(doctorId);
            order.OrderExam = Exam.PostSellazaExam(order.ExamDate);
            order.OrderShipping = Shipping.PopulateShipping(order);

            return order;
        }


        /// <summary>
        /// Fetches the prescription through the ADS connector and returns the first entry of the
        /// d.results array; an empty result makes the [0] index throw, which ProcessOrder records
        /// as Error.
        /// </summary>
        private static object GetOrderAsDynamic(int lensUnique)
        {
            var conn = new AdsConnector
            {
                UrlParms = $"LENS_RX({lensUnique})"
            };
            AdsResponse lensRxs = AdsConnector.MakeAdsCall(conn);
            Log4Net.LogDebug("GetOrderAsDynamic adsResp: " + lensRxs.ToJson());
            return lensRxs.ParsedResult.d.results[0];
        }

        /// <summary>
        /// EmployeeId is fixed at 1 and JobUnique is sent as the text Reference; .Result blocks
        /// until the POST completes and returns the new order id.
        /// </summary>
        private static int SendOrderHeaderRequest(Order o)
        {
            var request = new OrderHeaderRequest
            {
                EmployeeId = 1,
                PatientId = o.Patient.NewPatientId,
                IsShipToPatient = o.ShipToPat,
                RecipientAccountNumber = o.Location.RecipientAccountNumber,
                OriginatingAccountNumber = o.Location.OriginatingAccountNumber,
                ShippingMethodId = o.OrderShipping.ShippingMethodResult.Id,
                Reference = o.JobUnique.ToString(),
            };

            return ApiConnector.Request<int>("OrderHeaders/", HttpMethod.Post, request).Result;
        }

        /// <summary>
        /// Runs the same query as GetStateId, returning null when no state row exists for the
        /// prescription.
        /// </summary>
        private static int? GetLensRxStateId(int lensUnique)
        {
            var sql = new StringBuilder(1024);
            sql.AppendLine("select");
            sql.AppendLine("	st.Id");
            sql.AppendLine("from");
            sql.AppendLine("	LENS_RX_STATE [st]");
            sql.AppendLine("where");
            sql.AppendLine($"	st.LENSUNIQUE = {lensUnique};");
            return TelmeNix.DBNull.ToNullableInt32(Connector.ExecuteScalar(DbConfiguration.PribeTiaConnectionString, sql));
        }

        /// <summary>
        /// Does nothing when id is null. A failed update is only written to the console and not
        /// rethrown, so a state write can never stop processing; a null lastResult is stored as an
        /// empty string.
        /// </summary>
        public static void SetOrderState(int? id, ProcessingState processingState, string lastResult)
        {
            if (id.HasValue)
            {
                var sql = new StringBuilder(1024);
                sql.AppendLine("update");
                sql.AppendLine("	LENS_RX_STATE");
                sql.AppendLine("set");
                sql.AppendLine("	ProcessingState = :processingState,");
                sql.AppendLine("	LastResult = :lastResult");
                sql.AppendLine("where");
                sql.AppendLine($"	Id = :id");
                var cmd = new AdsCommand(sql.ToString());
                cmd.Parameters.Add(":id", id.Value);
                cmd.Parameters.Add(":processingState", (int)processingState);
                cmd.Parameters.Add(":lastResult", (lastResult ?? string.Empty));

                using (Connector connector = new Connector(DbConfiguration.PribeTiaConnectionString))
                {
                    try
                    {
                        connector.ExecuteNonQuery(cmd);
                    }
                    catch (Exception e)
                    {
                        Utils.WriteToConsole(false, e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// The order number is written into the practice database through the ODBC DSN, not the
        /// state database. Once LABORDER is set, ListOfOrdersToProcess no longer selects the
        /// prescription. Returns false on failure instead of throwing, and ProcessOrder then
        /// records the order as an Error.
        /// </summary>
        private static bool UpdateLensRxWithOrderNumber(int lensUnique, int newOrderId, int? stateId)
        {
            try
            {
                var connection = DbConfiguration.CompulinkDsnConnectionString;
                var updateSql = new StringBuilder(1024);
                updateSql.AppendLine("update");
                updateSql.AppendLine("	LENS_RX");
                updateSql.AppendLine("set");
                // The numeric order id is written as quoted text, e.g. order 1542 becomes LABORDER
                // = '1542'.
                updateSql.AppendLine($"	LABORDER = '{newOrderId}'");
                updateSql.AppendLine("where");
                updateSql.AppendLine($"	LENSUNIQUE = {lensUnique};");
                TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(connection, updateSql);
            }
            catch (Exception ex)
            {
                Utils.WriteToConsole(false, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns one row per prescription ready to send, read through the practice ODBC DSN.
        /// </summary>
        public static DataTable ListOfOrdersToProcess(string[] enabledLocations, System.IO.FileInfo lensRxState)
        {
            var sql = new StringBuilder(1024);
            var connection = DbConfiguration.CompulinkDsnConnectionString;
            //Main LENS_RX information:
            sql.AppendLine("select");
            sql.AppendLine("	st.Id as StateId, rx.JOBUNIQUE, rx.LENSUNIQUE, rx.PATUNIQUE, b.BILLUNIQUE,");
            sql.AppendLine("	rx.ADD_LOC, rx.SHIPTOPAT, rx.DATE,");
            sql.AppendLine("	rx.R_BOXES, rx.R_NAME, rx.R_BC, rx.R_DIA, rx.R_POWER, rx.R_CYL, rx.R_AXIS, rx.R_ADD, rx.R_ADDDESC, rx.R_COLOR,");
            sql.AppendLine("	rx.L_BOXES, rx.L_NAME, rx.L_BC, rx.L_DIA, rx.L_POWER, rx.L_CYL, rx.L_AXIS, rx.L_ADD, rx.L_ADDDESC, rx.L_COLOR");
            sql.AppendLine("from");
            sql.AppendLine("	LENS_RX [rx]");
            sql.AppendLine("	join PATIENT [pt]");
            sql.AppendLine("		on (rx.PATUNIQUE = pt.PATUNIQUE)");
            sql.AppendLine("	left join BILL [b]");
            sql.AppendLine("		on (pt.BILLUNIQUE = b.BILLUNIQUE)");
            // The state table is joined by its file path, so rows with no state record come back
            // with a null st.Id and st.ProcessingState.
            sql.AppendLine($"	left join \"{lensRxState.FullName}\" [st]");
            sql.AppendLine("		on (rx.LENSUNIQUE = st.LENSUNIQUE)");
            sql.AppendLine("where");
            sql.AppendLine("	rx.LAB = 'SELLAZA'");
            sql.AppendLine(" and");
            sql.AppendLine("	rx.LABSENT is not null");
            sql.AppendLine(" and");
            sql.AppendLine("	rx.LABORDER is null");
            sql.AppendLine(" and");
            sql.AppendLine("	(");
            // At least one eye must name a lens and order a positive number of boxes; a
            // prescription with only the left eye filled still qualifies.
            sql.AppendLine("		(rx.R_NAME is not null and rx.R_BOXES > 0)");
            sql.AppendLine("	 or");
            sql.AppendLine("		(rx.L_NAME is not null and rx.L_BOXES > 0)");
            sql.AppendLine("	)");
            sql.AppendLine(" and");
            sql.AppendLine("	st.ProcessingState is null"); //New status; next up to process 
            sql.AppendLine(" and");
            // Each enabled location is single-quoted with embedded quotes doubled, e.g. O'Neil
            // becomes 'O''Neil', giving a list like 'A', 'O''Neil'.
            sql.AppendLine($"	rx.ADD_LOC in ({string.Join(", ", enabledLocations.Select(l => $"'{l.Replace("'", "''")}'"))})");
            //Not locations that are blank:
            sql.AppendLine(" and");
            sql.AppendLine("	rx.ADD_LOC <> ''");
            DataTable retVal = TelmeNix.Data.Odbc.Connector.GetDataTable(connection, sql);
            Log4Net.LogDebug("ListOfOrdersToProcess: " + retVal.ToJson());
            return retVal;
        }

        /// <summary>
        /// Deletes any existing state rows for the prescription and inserts one new row with state
        /// MarkedForPickup and an empty LastResult. It returns true whenever the statement runs,
        /// because a database failure is thrown rather than reported.
        /// </summary>
        public static bool MarkedForPickup(int lensUnique)
        {
            var sql = new StringBuilder(1024);
            sql.AppendLine("delete from");
            sql.AppendLine("	LENS_RX_STATE");
            sql.AppendLine("where");
            sql.AppendLine($"	LENSUNIQUE = {lensUnique};");
            sql.AppendLine("insert into");
            sql.AppendLine("	LENS_RX_STATE");
            sql.AppendLine("	(");
            sql.AppendLine("		LENSUNIQUE, ProcessingState, LastResult,");
            sql.AppendLine("		DateCreated, TimeCreated");
            sql.AppendLine("	)");
            sql.AppendLine("values");
            sql.AppendLine("(");
            sql.AppendLine($"	{lensUnique},");
            sql.AppendLine($"	{(int)ProcessingState.MarkedForPickup},");
            sql.AppendLine($"	'',");
            // The UTC creation moment is split into a MM/dd/yyyy date column and a 24-hour
            // HH:mm:ss time column.
            DateTime created = DateTimeOffset.UtcNow.UtcDateTime;
            sql.AppendLine($"	'{created:MM/dd/yyyy}',");
            sql.AppendLine($"	'{created:HH:mm:ss}'");
            sql.AppendLine(");");
            Connector.ExecuteNonQuery(DbConfiguration.PribeTiaConnectionString, sql);
            return true;
        }

        /// <summary>
        /// Returns the state row id for a prescription, or null when none exists.
        /// </summary>
        public static int? GetStateId(int lensUnique)
        {
            var sql = new StringBuilder(1024);
            sql.AppendLine("select");
            sql.AppendLine("	st.Id");
            sql.AppendLine("from");
            sql.AppendLine("	LENS_RX_STATE [st]");
            sql.AppendLine("where");
            sql.AppendLine($"	st.LENSUNIQUE = {lensUnique};");
            return TelmeNix.DBNull.ToNullableInt32(Connector.ExecuteScalar(DbConfiguration.PribeTiaConnectionString, sql));
        }

        /// <summary>
        /// Writes the serialized error and the two keys to the console, then stores the same JSON
        /// as LastResult with state Error; a null stateId leaves the state table unchanged.
        /// </summary>
        public static void ProcessExceptionForOrder(int? stateId, int? lensUnique, string json)
        {
            Utils.WriteToConsole(false, json);
            Utils.WriteToConsole(false, $"ERROR STATE: LensUnique: {lensUnique} StateId: {stateId}.");
            Order.SetOrderState(stateId, ProcessingState.Error, json);
        }
        #endregion
    }
}
