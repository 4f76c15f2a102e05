/*
 * Order history page: it reads lens orders joined with their processing state, filters them by the
 * user's locations and the chosen states, and binds them to a grid whose rows carry a resend
 * button. Session values set at login supply the user name and a comma-separated location list;
 * without locations, the user is sent to the login page. The state checkboxes, the refresh button
 * and a resend all end in BindOrderHistory, which rebuilds the query each time. Resend deletes the
 * order's state row and clears its lab order number, then rebinds.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

using PribeTia.ControlService;
using PribeTia.Data.Sybase;

using Newtonsoft.Json.Linq;

using TelmeNix;
using TelmeNix.Data.Odbc;
using TelmeNix.Text;
using TelmeNix.Web.UI;

namespace PribeTia.Admin.Orders
{
    public partial class History : System.Web.UI.Page
    {
        /// <summary>
        /// Location codes from the session, split on commas without trimming; each is compared
        /// exactly against a row's trimmed LOCATION value.
        /// </summary>
        public string[] Locations { get; set; }
        public string un { get; set; }
        /// <summary>
        /// True only when the session user name is exactly SuperAdmin (case-sensitive); such users
        /// see rows from every location.
        /// </summary>
        public bool IsSuperAdmin { get; set; }

        /// <summary>
        /// Read from the o query-string value through the TelmeNix helpers; when true, every data
        /// row's resend button is enabled regardless of state or age.
        /// </summary>
        private bool OverrideResendButtons
        {
            get
            {
                return TelmeNix.DBNull.ToString(Request.QueryString["o"]).ToBoolean();
            }
        }

        /// <summary>
        /// Gets Locations
        /// </summary>
        private void CheckLocations()
        {
            // Runs first so that un and IsSuperAdmin are set before the row filter in
            // BindOrderHistory uses them.
            CheckSessionUserName();
            //Get locations from session
            if (!string.IsNullOrEmpty(Session["Locations"] as string))
            {
                String locationString = Session["Locations"].ToString();
                Locations = locationString.Split(',');
            }
            else
            {
                //Go to login page if there is no location information in the session.
                System.Web.Security.FormsAuthentication.RedirectToLoginPage();
                // Passing false does not end the response, so the rest of the page lifecycle still
                // runs with Locations unset, and BindOrderHistory then lists rows only for a super
                // admin.
                Response.Redirect("/Login.aspx", false);
            }

        }

        /// <summary>
        /// Gets UserName
        /// </summary>
        protected void CheckSessionUserName()
        {
            //Get username from session
            if (!string.IsNullOrEmpty(Session["Username"] as string))
            {
                un = Session["Username"].ToString();
                IsSuperAdmin = (un == "SuperAdmin" ? true : false);
            }

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so the session is read before any event
            // handler.
            CheckLocations();

            // Only the first request builds the options and the grid; on postbacks the event
            // handlers below rebind as needed.
            if (!IsPostBack)
            {
                BindControls();
            }
        }

        private void BindControls()
        {
            BindVisibilityOptions();
            BindOrderHistory();
        }

        private void BindVisibilityOptions()
        {
            // Every ProcessingState except MarkedForPickup, Transmitting and Unknown, in numeric
            // order; those three are never offered as filters.
            var visibleProcessStates = Enum.GetValues(typeof(ProcessingState))
                .OfType<ProcessingState>()
                .Where(l => !(new[] { ProcessingState.MarkedForPickup, ProcessingState.Transmitting, ProcessingState.Unknown }).Contains(l))
                .OrderBy(l => (int)l);

            // Key and value are both the enum name, so each list item's Value is the name
            // BindOrderHistory matches against ProcessingState.Success and the others.
            uxFieldVisibilityOptions.DataSource = visibleProcessStates.ToDictionary(k => k.ToString(), v => v.ToString());
            uxFieldVisibilityOptions.DataBind();

            //default all to selected
            foreach (ListItem item in uxFieldVisibilityOptions.Items)
            {
                // Starting with every box checked makes the first load show successes, errors and
                // historic records.
                item.Selected = true;
            }
        }

        private void BindOrderHistory()
        {
            EngineConfiguration configuration = null;
            // The engine configuration supplies DataDirectory, from which the state table is
            // opened by file path in the query below.
            using (EngineControlServiceClient client = EngineControlServiceClient.Create())
            {
                configuration = client.GetConfiguration();
            }

            var allListItems = uxFieldVisibilityOptions.Items.OfType<ListItem>();
            // Single throws unless exactly one item carries the state's name, so these three
            // states must stay out of the exclusion list in BindVisibilityOptions.
            var visibleSuccesses = allListItems.Where(l => l.Value == ProcessingState.Success.ToString()).Single().Selected;
            var visibleErrors = allListItems.Where(l => l.Value == ProcessingState.Error.ToString()).Single().Selected;
            var visibleHistory = allListItems.Where(l => l.Value == ProcessingState.HistoricRecord.ToString()).Single().Selected;
            
            using (var inputSqlConnector
                = new TelmeNix.Data.Odbc.Connector(DbConfiguration.CompulinkDsnConnectionString))
            {
                var sb = new StringBuilder(1024);
                sb.AppendLine("select");
                sb.AppendLine("	st.Id, rx.LENSUNIQUE, pt.FIRST,");
                sb.AppendLine("	pt.LAST, rx.LABSENT, st.ProcessingState,");
                sb.AppendLine("	st.LastResult, rx.LABORDER, l.NAME,");
                sb.AppendLine("	st.DateCreated, st.TimeCreated, l.LOCATION");
                sb.AppendLine("from");
                sb.AppendLine("	LENS_RX [rx]");
                sb.AppendLine("	join PATIENT [pt]");
                sb.AppendLine("		on (rx.PATUNIQUE = pt.PATUNIQUE)");
                sb.AppendLine("	left join LOCATION [l]");
                sb.AppendLine("		on (rx.ADD_LOC = l.LOCATION)");
                // The state table is referenced by the quoted file path built from DataDirectory,
                // not by a table name.
                sb.AppendLine("	join \"{0}\" [st]", System.IO.Path.Combine(configuration.DataDirectory, "LENS_RX_STATE"));
                sb.AppendLine("		on (rx.LENSUNIQUE = st.LENSUNIQUE)");
                sb.AppendLine("where");
                sb.AppendLine("	(");
                // First branch: rows created on or after yesterday's UTC date; the format keeps
                // only month, day and year.
                sb.AppendLine("		st.DateCreated >= '{0:MM/dd/yyyy}'", DateTimeOffset.UtcNow.UtcDateTime.Date.AddDays(-1));
                sb.AppendLine("	 or");
                // Second branch reaches back seven days, but only for states 1, 2 and 3; the date
                // format drops the time part of AddDays(-7).
                sb.AppendLine("		(st.DateCreated >= '{0:MM/dd/yyyy}' and st.ProcessingState in (1, 2, 3))", DateTimeOffset.UtcNow.UtcDateTime.AddDays(-7));
                sb.AppendLine("	)");
                sb.AppendLine(" and");
                sb.AppendLine("	(");
                // States 0, 3 and 4 are each gated by one flag, while states 1 and 2 always pass.
                // For example, with only the error box checked, rows in states 0 and 4 are left
                // out.
                sb.AppendLine("		(st.ProcessingState = 0 and :showSuccesses = 1)");
                sb.AppendLine("	 or");
                sb.AppendLine("		(st.ProcessingState = 3 and :showErrors = 1)");
                sb.AppendLine("	 or");
                sb.AppendLine("		(st.ProcessingState = 4 and :showHistoricRecords = 1)");
                sb.AppendLine("	 or");
                sb.AppendLine("		st.ProcessingState in (1, 2)");
                sb.AppendLine("	)");
                sb.AppendLine("order by");
                sb.AppendLine("	rx.LABSENT desc, rx.LENSUNIQUE desc");
                var inputSqlCommand = new OdbcCommand(sb.ToString());
                // The three parameters are added in the same order their markers appear in the
                // text; each flag is the checked state of the matching option.
                inputSqlCommand.Parameters.AddWithValue(":showSuccesses", visibleSuccesses);
                inputSqlCommand.Parameters.AddWithValue(":showErrors", visibleErrors);
                inputSqlCommand.Parameters.AddWithValue(":showHistoricRecords", visibleHistory);
                DataTable historicRecords = null;
                try
                {
                    // On failure, historicRecords stays null, the danger alert below is shown, and
                    // the grid is bound to an empty list.
                    historicRecords = inputSqlConnector.GetDataTable(inputSqlCommand);
                }
                catch (Exception excp)
                {
                    (this.Master as PribeTia.Admin.Masters.SiteMaster)?.SetAlert("danger", "Order history", System.Web.HttpUtility.HtmlEncode(excp.Message));
                }

                // The single anonymous example fixes the row shape; objects added below must use
                // the same property names, types and order so that C# treats them as the same
                // anonymous type.
                var historicRecordsTyped = new[] {
                    new {
                        Id = 0,
                        LENSUNIQUE = 0,
                        Username = string.Empty,
                        DateCreated = default(DateTime?),
                        LABSENT = default(DateTime),
                        ProcessingStateName = string.Empty,
                        ProcessingStateId = 0,
                        EngineMessage = string.Empty,
                        LABORDER = string.Empty,
                        NAME = string.Empty,
                    }
                }.CreateEmptyListByExample();

                // Reloads Locations and the super-admin flag from the session before filtering,
                // since this method is also called from event handlers.
                CheckLocations();
                if (historicRecords != null)
                {
                    foreach (DataRow dr in historicRecords.Rows)
                    {
                        // A missing location becomes the empty string, which passes only when the
                        // list holds an empty entry or the user is a super admin.
                        var name = dr["LOCATION"] == TelmeNix.DBNull.Value
                            ? string.Empty 
                            : dr["LOCATION"].ToString().Trim();

                        if ((Locations != null && Locations.Contains(name)) || IsSuperAdmin)
                        {
                           var created = dr["DateCreated"].ToDateTime();
                            var createdTime = dr["TimeCreated"].ToTimeSpan();
                            // The date column and the time-of-day column are combined by adding
                            // ticks; for example, a date at midnight plus 14:30 gives that day at
                            // 14:30.
                            var created_time = new DateTime(created.Ticks + createdTime.Ticks);
                            // DateCreated is null only when both parts are zero
                            // (DateTime.MinValue); otherwise ToLocalTime treats the
                            // unspecified-kind value as UTC and shows it in server local time.
                            // Username reads LAST, FIRST, and CR LF pairs in LastResult become
                            // line breaks for the grid.
                            historicRecordsTyped.Add(new
                            {
                                Id = dr["Id"].ToInt32(),
                                LENSUNIQUE = dr["LENSUNIQUE"].ToInt32(),
                                Username = string.Join(", ", new[] { 
                            TelmeNix.DBNull.ToString(dr["LAST"]).Trim(),
                            TelmeNix.DBNull.ToString(dr["FIRST"]).Trim(),  
                        }),
                                DateCreated = created_time == DateTime.MinValue ? (DateTime?)null : created_time.ToLocalTime(),
                                LABSENT = dr["LABSENT"].ToDateTime(),
                                ProcessingStateName = dr["ProcessingState"].ToInt32().ToEnum<ProcessingState>().ToString(),
                                ProcessingStateId = dr["ProcessingState"].ToInt32(),
                                EngineMessage = TelmeNix.DBNull.ToString(dr["LastResult"]).Replace("\r\n", "<br />"),
                                LABORDER = TelmeNix.DBNull.ToString(dr["LABORDER"]),
                                NAME = dr["NAME"] == TelmeNix.DBNull.Value
                                        ? string.Empty
                                        : string.Format("{0} ({1})", dr["NAME"].ToString().Trim(), dr["LOCATION"].ToString().Trim())
                            });
                        }
                    }
                }

                // Bound even when the query failed or every row was filtered out, so the grid
                // always reflects the latest request.
                uxLayoutOrderHistory.DataSource = historicRecordsTyped;
                uxLayoutOrderHistory.DataBind();
            }
        }

        protected void uxCommandRefresh_Click(object source, EventArgs e)
        {
            BindOrderHistory();
        }

        protected void uxFieldVisibilityOptions_SelectedIndexChanged(object source, EventArgs e)
        {
            BindOrderHistory();
        }

        protected void uxLayoutOrderHistory_ItemDataBound(object source, DataGridItemEventArgs e)
        {
            // Read once per row item; only data rows, not header or footer rows, reach the resend
            // logic below.
            var overrideButtons = OverrideResendButtons;

            switch (e.Item.ItemType)
            {
                case ListItemType.Item:
                case ListItemType.AlternatingItem:

                    // The first Button inside the row is taken as the resend button; a row without
                    // a button makes First throw.
                    var resend = e.Item.FindDescendantControlsOfType<Button>().First();

                    if (!overrideButtons)
                    {
                        // The data item is the anonymous object built in BindOrderHistory;
                        // serializing it to JSON exposes its properties by name.
                        var processData = Newtonsoft.Json.Linq.JObject.FromObject(e.Item.DataItem);

                        // States other than the three cases leave the button as the row template
                        // declares it.
                        switch (processData.SelectToken("ProcessingStateId").Value<int>().ToEnum<ProcessingState>())
                        {
                            case ProcessingState.MarkedForPickup:
                            case ProcessingState.Transmitting:
                                resend.Enabled = false;
                                break;

                            case ProcessingState.Success:
                                var created = processData.SelectToken("DateCreated").Value<DateTime>();
                                // Enabled only when the order was created more than 10 minutes
                                // ago. DateCreated was converted to local time, so ToUniversalTime
                                // brings it back before comparing: created 15 minutes ago gives
                                // -15 and enables the button, while 4 minutes ago gives -4 and
                                // disables it.
                                resend.Enabled =
                                    created.ToUniversalTime().Subtract(DateTimeOffset.UtcNow.UtcDateTime).TotalMinutes < -10;
                                break;
                        }
                    }
                    else
                    {
                        resend.Enabled = true;
                    }
                    break;
            }
        }

        protected void uxLayoutOrderHistory_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            var key = e.CommandName;
            switch (key)
            {
                case "Resend":
                    // The grid's data key for the row is used as the state record's Id.
                    var ID = Convert.ToInt32(uxLayoutOrderHistory.DataKeys[e.Item.ItemIndex]);
                    var luid = 0;

                    var sb = new StringBuilder(1024);
                    // LENSUNIQUE must be read before the state row is deleted, because the later
                    // update on LENS_RX needs it.
                    using (var engineSqlConnector = new PribeTia.Data.Sybase.Connector(DbConfiguration.PribeTiaConnectionString))
                    {
                        sb.AppendLine("select");
                        sb.AppendLine("	LENSUNIQUE");
                        sb.AppendLine("from");
                        sb.AppendLine("	LENS_RX_STATE");
                        sb.AppendLine("where");
                        sb.AppendLine("Id = {0}", ID);
                        luid = engineSqlConnector.ExecuteScalar(sb).ToInt32();

                        sb.Clear();
                        sb.AppendLine("delete from ");
                        sb.AppendLine("	LENS_RX_STATE");
                        sb.AppendLine("where");
                        sb.AppendLine("	Id = {0}", ID);
                        // With the state row gone, the history query's inner join to the state
                        // table no longer matches that order until a new state row exists.
                        engineSqlConnector.ExecuteNonQuery(sb);
                    }

                    sb.Clear();
                    sb.AppendLine("update");
                    sb.AppendLine("	LENS_RX");
                    sb.AppendLine("set");
                    sb.AppendLine("	LABORDER = null");
                    sb.AppendLine("where");
                    sb.AppendLine("	LENSUNIQUE = {0}", luid);
                    // Clearing LABORDER runs through the Compulink DSN connection, separate from
                    // the connection used for the state table.
                    TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(DbConfiguration.CompulinkDsnConnectionString, sb);

                    // Rebinds so the grid reflects the deletion and the update.
                    BindOrderHistory();
                    break;
            }
        }
    }
}
