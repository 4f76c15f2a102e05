/*
 * Runs SQL text typed into the page against the DSN connection string from DbConfiguration and
 * shows the result rows or a row count in the grid. Each command first passes ValidateQuery, which
 * rejects text containing listed write or control keywords and requires a fixed password. Any
 * count or failure message is shown through the grid's EmptyDataText by binding an empty source.
 * The count comes from rewriting the select list to count(*), and the query command also calls
 * SetRowCount before binding the real results.
 */
using TelmeNix.Data.Odbc;
using System;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using PribeTia.Data.Sybase;
using DBNull = TelmeNix.DBNull;

namespace PribeTia.Admin.DevTools
{
    public partial class Query : System.Web.UI.Page
    {
        private bool? _superAdminOverride = null;

        /// <summary>
        /// Parsed from the query string value o by DBNull.ToNullableBoolean and cached on the page
        /// instance; a null result is not cached, so it is parsed again on each read.
        /// </summary>
        private bool? SuperAdminOverride
        {
            get
            {
                if (!_superAdminOverride.HasValue)
                    _superAdminOverride = DBNull.ToNullableBoolean(Request.QueryString["o"]);
                return _superAdminOverride;
            }
        }

        private string RawQuery
        {
            get { return this.uxFieldQuery.Text.Trim(); }
        }

        private string FlatQuery
        {
            get
            {
                // Each CR and LF becomes one space, so "a\r\nb" gives "a  b"; this lets the
                // regexes in CountQuery and ValidateQuery match across former line breaks.
                string queryNoBreaks = this.RawQuery;
                // remove breaks
                queryNoBreaks = Regex.Replace(queryNoBreaks, @"[\r\n]", " ");
                return queryNoBreaks;
            }
        }

        private string CountQuery
        {
            get
            {
                // The lazy match runs from each "select " to the nearest " from", and every such
                // pair is replaced, subqueries included: "select id, name from t" becomes "select
                // count(*) from t".
                string countQuery = this.FlatQuery;

                // replace columns with count
                countQuery = Regex.Replace(countQuery, @"(?<=select ).+?(?= from)", "count(*)", RegexOptions.IgnoreCase);
                return countQuery;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Cleared on each request so that a message from an earlier postback is not shown
            // again.
            uxLayoutData.EmptyDataText = string.Empty;
        }

        protected void uxCommandGetRowCount_Click(object sender, EventArgs e)
        {
            this.SetRowCount();
            this.uxFieldQuery.Focus();
        }

        private void SetRowCount()
        {
            int? rowCount = null;
            try
            {
                this.ValidateQuery();
                // Validation runs first, so rejected text never reaches the database.
                rowCount = TelmeNix.Data.Odbc.Connector.ExecuteScalar<int>(DbConfiguration.CompulinkDsnConnectionString, this.CountQuery);
                this.uxLayoutData.EmptyDataText = string.Format("{0} rows", rowCount);
            }
            catch (Exception excp)
            {
                // Line breaks in the message become <br /> for display in the grid's empty-data
                // area.
                this.uxLayoutData.EmptyDataText = Regex.Replace(excp.Message, @"(\r)?\n", "<br />");
            }

            // Binding an empty source makes the grid show EmptyDataText, whether it holds the
            // count or the error.
            this.SetEmptyGridView();

        }

        protected void uxCommandQuery_Click(object sender, EventArgs e)
        {
            System.Data.DataTable resultDt = null;

            try
            {
                this.ValidateQuery();
                resultDt = TelmeNix.Data.Odbc.Connector.GetDataTable(DbConfiguration.CompulinkDsnConnectionString, this.RawQuery);
                // SetRowCount binds the empty array, and the real DataTable is bound after it
                // below, so the count text is visible only when the result has no rows.
                this.SetRowCount();
            }
            catch (Exception excp)
            {
                this.uxLayoutData.EmptyDataText = Regex.Replace(excp.Message, @"(\r)?\n", "<br />");
                this.SetEmptyGridView();
            }

            if (resultDt != null)
            {
                this.uxLayoutData.DataSource = resultDt;
                this.uxLayoutData.DataBind();
            }
            this.uxFieldQuery.Focus();
        }

        private void SetEmptyGridView()
        {
            object[] emptyHack = new object[0];
            this.uxLayoutData.DataSource = emptyHack;
            this.uxLayoutData.DataBind();
        }

        private void ValidateQuery()
        {
            // Keywords match case-insensitively as whole words anywhere in the flattened text, so
            // a name like OFFSET passes, but SET inside a string literal is rejected.
            Match commandMatch = Regex.Match(this.FlatQuery, @"(?<=^|\b)(CREATE|DROP|INSERT|UPDATE|ALTER|EXECUTE|EXEC|TRUNCATE|DELETE|GRANT|REVOKE|BEGIN|COMMIT|ROLLBACK|SAVEPOINT|SET|DEBUG)(?=\b|$)", RegexOptions.IgnoreCase);
            if (commandMatch.Success || (this.SuperAdminOverride ?? false))
                throw new InvalidOperationException(string.Format("Keyword \"{0}\" not allowed", commandMatch.Value));

            // The keyword check comes first, so a disallowed keyword is reported even when the
            // password is wrong.
            if (this.uxFieldQueryPassword.Text != "<query-password>")
                throw new InvalidOperationException("Password Incorrect");
        }
    }
}
