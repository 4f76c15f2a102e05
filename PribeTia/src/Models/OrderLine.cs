/*
 * Turns one eye's fields from a dynamic order row into a checked contact-lens order line, and
 * later posts an order's lines to the remote API. PopulateLineData reads the R_ or L_ prefixed
 * fields and fetches the product's allowed configuration ranges. GetValidationErrors then fills
 * single-choice defaults, maps named values through MapNamedMetric and collects errors. A line
 * with no errors becomes an ExplicitConfiguration and a PrescriptionRequest, which is posted at
 * once to get RxId. DoLineWork must run afterwards: it reuses each line's stored RxRequest,
 * creates and attaches the order lines, then links the exam and processes the order header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaRio.Api.DataTransfer;
using System.Net.Http;
using TelmeNix;
using PribeTia.Net.Http;
using System.Web;
using DBNull = TelmeNix.DBNull;
using HttpMethod = System.Net.Http.HttpMethod;
using SellazaHttpMethod = PribeTia.Net.Http.HttpMethod;

namespace PribeTia.Models
{
    public class OrderLine
    {
        /// <summary>
        /// Holds "OD" or "OS", which PopulateLineData maps to the R or L column prefix.
        /// </summary>
        public string Oculus { get; set; }
        public int? RxId { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal? BaseCurve { get; set; }
        public decimal? Diameter { get; set; }
        public decimal? Sphere { get; set; }
        public decimal? Cylinder { get; set; }
        public int? Axis { get; set; }
        public decimal? AddPower { get; set; }
        /// <summary>
        /// Raw add text from the row; GetValidationErrors parses it into AddPower when numeric, or
        /// keeps it as AddPowerName when not.
        /// </summary>
        public string AddPowerValue { get; set; }
        public string AddPowerName { get; set; }
        public string MultiFocalName { get; set; }
        public string Color { get; set; }
        public PrescriptionRequest RxRequest { get; set; }
        public BasicResponse<int> BasicResponse { get; set; }
        public BasicResponse<ConfigurationRanges> ConfigurationRangesResponse { get; set; }
        /// <summary>
        /// Filled by GetValidationErrors; an empty list is what lets PopulateLineData go on to
        /// build and send the prescription.
        /// </summary>
        public List<string> ValidationErrors { get; set; }
        public ExplicitConfiguration ExplicitConfiguration { get; set; }

        public static OrderLine PopulateLineData(dynamic o, string oculus)
        {
            // Any oculus other than OD or OS leaves the prefix empty, so keys are read as "_NAME",
            // "_BOXES" and so on.
            string linePrefix = "";

            switch (oculus)
            {
                case "OD": linePrefix = "R"; break;
                case "OS": linePrefix = "L"; break;
            }

            var productName = DBNull.ToString(o[linePrefix + "_NAME"]).Trim();

            int quantity;
            try
            {
                // A quantity of 0 still yields a line, but DoLineWork posts nothing for it because
                // it requires a quantity above zero.
                quantity = DBNull.ToInt32(DBNull.ToString(o[linePrefix + "_BOXES"]).Trim());
            }
            catch
            {
                //If there is an error assum it came as DBNull
                quantity = 0;
            }


            // A blank product name means this eye was not ordered: null is returned and no API
            // call is made.
            if (!string.IsNullOrWhiteSpace(productName))
            {
                OrderLine ol = new OrderLine();
                ol.Oculus = oculus;
                ol.ProductName = DBNull.ToString(o[linePrefix + "_NAME"], null).Trim();
                ol.Quantity = quantity;
                ol.BaseCurve = DBNull.ToNullableDecimal(DBNull.ToString(o[linePrefix + "_BC"]).Trim());
                ol.Diameter = DBNull.ToNullableDecimal(DBNull.ToString(o[linePrefix + "_DIA"]).Trim());
                ol.Sphere = DBNull.ToNullableDecimal(DBNull.ToString(o[linePrefix + "_POWER"]).Trim());
                ol.Cylinder = DBNull.ToNullableDecimal(DBNull.ToString(o[linePrefix + "_CYL"]).Trim());
                ol.Axis = DBNull.ToNullableInt32(DBNull.ToString(o[linePrefix + "_AXIS"]).Trim());
                ol.AddPowerValue = DBNull.ToString(o[linePrefix + "_ADD"]).Trim();
                // Blank description and colour are stored as null so the later name checks treat
                // them as absent.
                ol.MultiFocalName = string.IsNullOrWhiteSpace(DBNull.ToString(o[linePrefix + "_ADDDESC"]).Trim()) ? null : DBNull.ToString(o[linePrefix + "_ADDDESC"]).Trim();
                ol.Color = string.IsNullOrWhiteSpace(DBNull.ToString(o[linePrefix + "_COLOR"]).Trim()) ? null : DBNull.ToString(o[linePrefix + "_COLOR"]).Trim();

                // The product name is URL-encoded for the query string; the Result of this
                // response drives every range check in GetValidationErrors.
                ol.ConfigurationRangesResponse = ApiConnector.Request<ConfigurationRanges>("ProductConfigurations/Ranges/?myId=" + HttpUtility.UrlEncode(ol.ProductName));

                ol = GetValidationErrors(ol);

                if (ol.ValidationErrors.Count == 0)
                {
                    ol.ExplicitConfiguration = BuildExplicitConfiguration(ol);
                    ol.RxRequest = BuildPrescriptionRequest(ol.ExplicitConfiguration, oculus);
                    // The prescription is created here, during population, so RxId is set only for
                    // lines that passed validation.
                    ol.RxId = SendPrescriptionRequest(ol.RxRequest);
                }
                else
                {
                    // All collected messages are thrown together, so the caller sees every invalid
                    // field at once.
                    throw new BasicValidationException() { Details = ol.ValidationErrors.ToArray() };
                }
                return ol;
            }
            else
            {
                return null;
            }
        }

        private static OrderLine GetValidationErrors(OrderLine ol)
        {
            List<string> validationErrors = new List<string>();
            ConfigurationRanges responseRanges = ol.ConfigurationRangesResponse.Result;

            // A missing base curve is filled only when the product allows exactly one, e.g.
            // BaseCurves [8.6] gives 8.6; with [8.4, 8.8] or none an error is added.
            if (ol.BaseCurve == null)
            {
                if (responseRanges.BaseCurves.Length == 1) { ol.BaseCurve = responseRanges.BaseCurves[0]; } else
                {
                    validationErrors.Add("BaseCurve not specified and more than one BaseCurve exists");
                }
            }
            else
            {
                if (!responseRanges.BaseCurves.Contains(ol.BaseCurve.Value))
                {
                    validationErrors.Add("BaseCurve specified is invalid");
                }
            }
            if (ol.Diameter == null)
            {
                if (responseRanges.Diameters.Length == 1) { ol.Diameter = responseRanges.Diameters[0]; } else
                {
                    validationErrors.Add("Diameter not specified and more than one Diameter exists");
                }
            }
            else
            {
                if (!responseRanges.Diameters.Contains(ol.Diameter.Value))
                {
                    validationErrors.Add("Diameter specified is invalid");
                }
            }

            // Sphere has no default: it must always be given and be one of the listed values.
            if (ol.Sphere == null || !responseRanges.Spheres.Contains(ol.Sphere.Value))
            {
                validationErrors.Add("Sphere specified is invalid");
            }


            // If the product lists cylinders, one must be given and listed; if it lists none, none
            // may be given, e.g. an empty list with -0.75 is an error.
            if ((responseRanges.Cylinders.Length != 0 && !(ol.Cylinder != null && responseRanges.Cylinders.Contains(ol.Cylinder)))
                ||
                (responseRanges.Cylinders.Length == 0 && ol.Cylinder != null))
            {
                validationErrors.Add("Cylinder specified is invalid");
            }

            // Same present-if-listed rule as cylinder, written in negated form: no listed axes
            // requires a null axis.
            if (!(responseRanges.Axes.Length == 0 || (ol.Axis != null && responseRanges.Axes.Contains(ol.Axis)))
                ||
                (responseRanges.Axes.Length == 0 && ol.Axis != null))
            {
                validationErrors.Add("Axis specified is invalid");
            }


            decimal numericAddPower;
            // Whitespace is stripped before parsing, so "+ 2" becomes 2; text that does not parse
            // leaves AddPower null.
            ol.AddPower = (decimal.TryParse(ol.AddPowerValue.RegexReplace(@"\s", String.Empty), out numericAddPower)) ? numericAddPower : (decimal?)null;
            // Only non-numeric, non-blank add text becomes the add name, so a line never carries
            // both a numeric add and a named one.
            ol.AddPowerName = (string.IsNullOrWhiteSpace(ol.AddPowerValue) || ol.AddPower != null) ? null : ol.AddPowerValue.Trim();

            ol.AddPowerName = (ol.AddPowerName != null) ? ol.AddPowerName.Trim() : ol.AddPowerName;
            // Lets a short or differently cased name match the full listed name before the
            // membership check below.
            ol.AddPowerName = MapNamedMetric(responseRanges.AddPowerNames, ol.AddPowerName);

            // Numeric add follows the same rule as cylinder: required and listed when the product
            // lists add powers, absent when it lists none.
            if ((responseRanges.AddPowers.Length != 0 && !(ol.AddPower != null && responseRanges.AddPowers.Contains(ol.AddPower)))
                ||
                (responseRanges.AddPowers.Length == 0 && ol.AddPower != null))
            {
                validationErrors.Add("AddPower specified is invalid");
            }

            // The named add must be listed when names exist and absent when none exist.
            if (!(responseRanges.AddPowerNames.Length == 0 || (!(string.IsNullOrWhiteSpace(ol.AddPowerName)) && responseRanges.AddPowerNames.Contains(ol.AddPowerName)))
                    ||
                    (responseRanges.AddPowerNames.Length == 0 && !(string.IsNullOrWhiteSpace(ol.AddPowerName))))
            {
                validationErrors.Add("AddPower specified is invalid");
            }

            ol.MultiFocalName = (ol.MultiFocalName != null) ? ol.MultiFocalName.Trim() : ol.MultiFocalName;
            // Multifocal names get the same prefix mapping and present-if-listed check as add
            // names.
            ol.MultiFocalName = MapNamedMetric(responseRanges.MultifocalNames, ol.MultiFocalName);
            if (!(responseRanges.MultifocalNames.Length == 0 || (!(string.IsNullOrWhiteSpace(ol.MultiFocalName)) && responseRanges.MultifocalNames.Contains(ol.MultiFocalName)))
                    ||
                    (responseRanges.MultifocalNames.Length == 0 && !(string.IsNullOrWhiteSpace(ol.MultiFocalName))))
            {
                validationErrors.Add("multifocal specified is invalid");
            }




            // Errors go back on the same object; PopulateLineData reads ValidationErrors.Count to
            // decide whether to proceed.
            ol.ValidationErrors = validationErrors;
            return ol;
        }

        /// <summary>
        /// Returns the first listed name that starts with the value, ignoring case, e.g. "me"
        /// against ["Low", "Medium"] gives "Medium"; a blank or unmatched value comes back
        /// unchanged.
        /// </summary>
        private static string MapNamedMetric(string[] metricNames, string value)
        {
            string name = value;

            if (!string.IsNullOrWhiteSpace(name))
            {
                foreach (string metricName in metricNames)
                {
                    if (metricName.ToLower().StartsWith(value.ToLower()))
                    {
                        name = metricName;
                        break;
                    }

                }

            }

            return name;
        }

        private static ExplicitConfiguration BuildExplicitConfiguration(OrderLine ol)
        {
            // The Value reads rely on validation having passed: base curve and diameter were
            // filled or checked and sphere is required. A cylinder of 0 is sent as null.
            return new ExplicitConfiguration()
            {
                AddPower = ol.AddPower,
                AddPowerName = ol.AddPowerName,
                Axis = ol.Axis,
                BaseCurve = ol.BaseCurve.Value,
                ClientProductName = ol.ProductName,
                Color = (ol.Color != null) ? ol.Color.Trim() : ol.Color,
                Cylinder = (ol.Cylinder == 0) ? null : ol.Cylinder,
                Diameter = ol.Diameter.Value,
                MultifocalName = (ol.MultiFocalName != null) ? ol.MultiFocalName.Trim() : ol.MultiFocalName,
                Sphere = ol.Sphere.Value,
            };
        }

      

        /// <summary>
        /// Each eye is handled the same way and skipped when absent or when it never got an RxId;
        /// the header calls at the end run in every case, and true is returned regardless.
        /// </summary>
        public static bool DoLineWork(Order o)
        {
            Patient p = o.Patient;
            int orderId = o.NewOrderId;
            int examId = o.OrderExam.NewExamId;
            BasicResponse<int> bRespOl;

            if (o.OdLine != null)
            {
                OrderLine l = o.OdLine;
                if (l.RxId != null)
                {
                    PrescriptionRequest rx = l.RxRequest;
                    // Configuration and oculus come from the prescription request built during
                    // population; cost and price are sent as zero and the reference is "LastName,
                    // FirstName".
                    OrderLineReqeuest olr = new OrderLineReqeuest()
                    {
                        ExplicitConfiguration = rx.ExplicitConfiguration,
                        Oculus = rx.Oculus,
                        QuantityOrdered = DBNull.ToInt16(l.Quantity),
                        UnitCost = 0.0M,
                        UnitPrice = 0.0M,
                        Reference = string.Format("{0}, {1}", p.LastName, p.FirstName)
                    };


                    // Zero quantity, including a box count that could not be read, posts no order
                    // line.
                    if (olr.QuantityOrdered > 0)
                    {
                        // The POST returns the new order line id, which the PATCH then uses to
                        // attach the line to header orderId.
                        bRespOl = ApiConnector.Request<int>("OrderLines/", HttpMethod.Post, olr);
                        int olId = bRespOl.Result;

                        ApiConnector.Request(string.Format("OrderLines/{0}/!setOrderHeaderId={1}", olId, orderId), SellazaHttpMethod.Patch, null);
                    }
                }

            }

            // Mirrors the OD block for the left eye.
            if (o.OsLine != null)
            {
                OrderLine l = o.OsLine;
                if (l.RxId != null)
                {
                    PrescriptionRequest rx = l.RxRequest;
                    OrderLineReqeuest olr = new OrderLineReqeuest()
                    {
                        ExplicitConfiguration = rx.ExplicitConfiguration,
                        Oculus = rx.Oculus,
                        QuantityOrdered = DBNull.ToInt16(l.Quantity),
                        UnitCost = 0.0M,
                        UnitPrice = 0.0M,
                        Reference = string.Format("{0}, {1}", p.LastName, p.FirstName)
                    };


                    if (olr.QuantityOrdered > 0)
                    {
                        bRespOl = ApiConnector.Request<int>("OrderLines/", HttpMethod.Post, olr);
                        int olId = bRespOl.Result;

                        ApiConnector.Request(string.Format("OrderLines/{0}/!setOrderHeaderId={1}", olId, orderId), SellazaHttpMethod.Patch, null);
                    }
                }
            }

            // Runs after both lines are attached: the header is linked to the exam and only then
            // processed, even when no line was posted.
            ApiConnector.Request(string.Format("OrderHeaders/{0}/!setExamId={1}", orderId, examId), SellazaHttpMethod.Patch, null);
            ApiConnector.Request(string.Format("OrderHeaders/{0}/!action=process", orderId), method: SellazaHttpMethod.Patch);

            return true;
        }

        private static PrescriptionRequest BuildPrescriptionRequest(ExplicitConfiguration ec, string oculus)
        {
            return new PrescriptionRequest()
            {
                ExplicitConfiguration = ec,
                Oculus = oculus
            };
        }

        private static int? SendPrescriptionRequest(PrescriptionRequest pr)
        {
            // The Result of the POST is taken as the prescription id and stored as RxId.
            return ApiConnector.Request<int>("Prescriptions/", method: HttpMethod.Post, messageBody: pr).Result;
        }
    }
}
