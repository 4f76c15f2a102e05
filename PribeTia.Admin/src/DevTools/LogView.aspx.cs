/*
 * Shows the log returned by LogFile.GetLogFile in a grid, newest line first, tints each row by its
 * thread number and hides the exception column, whose text can be opened in a separate panel.
 * Page_Load rebinds the grid on every request, so the row-based handlers that run after it find
 * populated rows. Viewing an exception or refreshing rebinds in the default order, while sorting
 * rebinds by a chosen LogLine property with its direction kept in ViewState. Two buttons stream
 * the raw log.txt as plain text, one of them as a download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PribeTia.Models;

namespace PribeTia.Admin.DevTools
{
    public partial class LogView : Page
    {

        /// <summary>
        /// Twelve colours; thread numbers beyond the list wrap around in GetColor.
        /// </summary>
        private static List<Color> colorList = new List<Color> { Color.DarkGreen, Color.Black, Color.Indigo, Color.MidnightBlue, Color.SaddleBrown, Color.DarkBlue, Color.DarkSlateBlue, Color.DarkMagenta, Color.DarkOliveGreen, Color.DarkSeaGreen, Color.DarkCyan, Color.DarkRed };


        /// <summary>
        /// Indexes directly when the thread number is inside the list, otherwise wraps by modulo:
        /// with twelve colours, thread 14 gets index 2, Indigo.
        /// </summary>
        private Color GetColor(int thread)
        {
            if (colorList.Count > thread)
                return colorList[thread];
            return colorList[thread % colorList.Count()];
        }
        private string _sortDirection;
        public void LoadGrid()
        {
            LogFile logFile = LogFile.GetLogFile();
            if (logFile.Lines.Count > 0)
            {
                // Newest first by LineTime. With no lines the grid is not rebound, and
                // GridViewFormat is skipped because it relies on HeaderRow existing.
                var sorted = logFile.Lines.OrderByDescending(o => o.LineTime).ToList();
                uxLayoutLogGrid.DataSource = sorted;
                uxLayoutLogGrid.DataBind();
                GridViewFormat();
            }
            uxLabelLogFileTime.Text = logFile.TimeRetrieved.ToString(CultureInfo.InvariantCulture);
        }

        private void GridViewFormat()
        {
            foreach (GridViewRow row in uxLayoutLogGrid.Rows)
            {
                // Cell 1 holds the thread number; text that is not an integer makes
                // Convert.ToInt32 throw and stops the formatting.
                int thread = Convert.ToInt32(row.Cells[1].Text);
                foreach (TableCell cell in row.Cells)
                    cell.ForeColor = GetColor(thread);
                
                row.Cells[0].Font.Bold = true;
                row.Cells[0].Font.Size = FontUnit.Small;
                row.Cells[1].Font.Size = FontUnit.Large;
                row.Cells[3].Font.Size = FontUnit.Small;

                string exceptionData = row.Cells[5].Text;
                // An empty bound value renders as &nbsp;, so this means the row has no exception
                // data, and the control at index 1 of cell 4 is dropped.
                if (exceptionData == @"&nbsp;")
                {
                    row.Cells[4].Controls.Remove(row.Cells[4].Controls[1]);
                }
                // Hidden but still holding its text for OnViewClick; the header cell is hidden
                // below to keep the columns aligned.
                row.Cells[5].Visible = false;
            }
            uxLayoutLogGrid.HeaderRow.Cells[5].Visible = false;
        }

        protected void SetSortDirection(string sortDirection)
        {
            // Toggles: ASC becomes DESC, and anything else, including null on the first sort,
            // becomes ASC, so the first click sorts ascending.
            _sortDirection = sortDirection == "ASC" ? "DESC" : "ASC";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            LoadGrid();
        }

        protected void OnViewClick(object sender, GridViewEditEventArgs e)
        {
            // The Edit event is used only to locate the row, and the rows exist because Page_Load
            // has already rebound the grid.
            GridViewRow row = uxLayoutLogGrid.Rows[e.NewEditIndex];
            
            StringWriter sw = new StringWriter();
            string str = row.Cells[5].Text;
            // The grid HTML-encoded the bound text, so it is decoded before being placed into the
            // panel as markup.
            HttpUtility.HtmlDecode(str, sw);
            string scripting = sw.ToString();
            
            uxLabelOverflowView.InnerHtml = "<font size=\"2\"> " + scripting + "<font size=\"2\"> ";
            uxLabelOverflowView.Visible = true;
            // Rebinding restores the newest-first order, so any column sort chosen earlier is
            // dropped.
            LoadGrid();
        }

        protected void uxButtonRefresh_OnClick(object sender, EventArgs e)
        {
            uxLabelOverflowView.Visible = false;
            LoadGrid();
        }

        protected void uxButtonDownload_OnClick(object sender, EventArgs e)
        {
            Response.ContentType = "text/plain";
            // The attachment header makes the browser offer to save the file; uxButtonOpen omits
            // it, so the text shows inline.
            Response.AppendHeader("Content-Disposition", "attachment; filename=log.txt");
            // Path.GetFullPath resolves the relative name against the process's current directory,
            // not the site root.
            Response.TransmitFile(Path.GetFullPath("log.txt"));
            // Ending the response keeps the page from appending its own markup after the file.
            Response.End();
        }

        protected void uxButtonOpen_OnClick(object sender, EventArgs e)
        {
            Response.ContentType = "text/plain";
            Response.TransmitFile(Path.GetFullPath("log.txt"));
            Response.End();
        }

        protected void uxLayoutLogGrid_OnSorting(object sender, GridViewSortEventArgs e)
        {
            LogFile logFile = LogFile.GetLogFile();
            if (logFile.Lines.Count > 0)
            {

                // SortExpression must name a public LogLine property, whose value is read through
                // reflection for each line.
                PropertyInfo sortProperty = typeof(LogLine).GetProperty(e.SortExpression);

                // The direction lives in ViewState so that it flips between postbacks; all columns
                // share it, so switching columns also flips it.
                _sortDirection = ViewState["SortDirection"] as string;
                SetSortDirection(_sortDirection);
                ViewState["SortDirection"] = _sortDirection;
                List<LogLine> myLogLines = _sortDirection == "ASC"
                    ? logFile.Lines.OrderBy(o => sortProperty.GetValue(o, null)).ToList()
                    : logFile.Lines.OrderByDescending(o => sortProperty.GetValue(o, null)).ToList();

                uxLayoutLogGrid.DataSource = myLogLines;
                uxLayoutLogGrid.DataBind();
                GridViewFormat();
            }

        }
    }
}
