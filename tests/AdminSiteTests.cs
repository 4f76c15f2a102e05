/*
 * Drives the admin site over HTTP as a browser would. A Browser keeps cookies, remembers the last
 * page and its HTML, and rebuilds that page's form from its input and select tags, so a test names
 * only the fields and the button it changes. Each test signs in and posts through the pages, then
 * checks the effect through the fixture's engine configuration, SQL, files on disk or lab
 * requests. Tests in one xUnit collection run one after another and share the fixture, so tests
 * that change configuration or files put them back in finally blocks, where a failed assertion
 * cannot skip the restore.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using PribeTia.Data.Sybase;
using PribeTia.Models;
using SysaRio.Api.DataTransfer;
using Xunit;

namespace PribeTia.Tests
{
    /// <summary>
    /// Uses the admin site's pages as a browser does, through the site that the fixture serves.
    /// </summary>
    [Collection("Stand-ins")]
    public class AdminSiteTests
    {
        /// <summary>
        /// Prefix of the posted names of the controls in the page's content area; P +
        /// "uxFieldUsername" is the login page's user name field.
        /// </summary>
        private const string P = "ctl00$content$";
        private readonly StandInFixture _run;

        public AdminSiteTests(StandInFixture run)
        {
            _run = run;
        }

        /// <summary>Keeps the cookies and posts each page's form back with its fields.</summary>
        private sealed class Browser
        {
            /// <summary>
            /// Each Browser has its own cookie container, so a session signed in through one
            /// instance is not seen by another, and a new Browser acts as a visitor who is not
            /// signed in. Relative paths resolve against the site's port, while an absolute URL
            /// keeps its own host and port.
            /// </summary>
            private readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:" + StandInFixture.SitePort + "/") };

            // App_Browsers' definitions, and so the control adapters, apply to requests with a user agent.
            public Browser()
            {
                _client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0");
            }
            /// <summary>
            /// Where the last successful response came from, after any redirect; Page reports its
            /// path, and Post sends the form back to it, so a post-back reaches the page that
            /// rendered the form.
            /// </summary>
            private Uri _url;
            public string Html;
            public string Page { get { return _url.AbsolutePath; } }

            /// <summary>
            /// Blocks on the request. A refused connection comes out of Result wrapped in
            /// AggregateException, while an error status makes Load throw HttpRequestException
            /// itself.
            /// </summary>
            public string Get(string path)
            {
                return Load(_client.GetAsync(path).Result);
            }

            /// <summary>Posts the form with these name/value pairs over its fields; a null value leaves a field out.</summary>
            public string Post(params string[] pairs)
            {
                var fields = new Dictionary<string, string>();
                foreach (Match input in Regex.Matches(Html, "<input([^>]*)>"))
                {
                    // A tag without a type counts as text. Submit buttons are left out so that
                    // only the button named in pairs is posted, which tells the page which one was
                    // clicked; checkboxes and radios count only when the tag holds "checked".
                    string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
                    if (name != null && type != "submit" && (!(type == "checkbox" || type == "radio") || input.Value.Contains("checked")))
                        fields[name] = Attribute(input.Value, "value") ?? (type == "text" || type == "password" ? "" : "on");
                }
                // A select posts the value of its option marked selected, or else of its first
                // option. No other kind of field, such as a textarea, is read from the page, so
                // such fields must be given in pairs.
                foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
                {
                    Match option = Regex.Match(select.Groups[2].Value, "<option(?=[^>]*selected)[^>]*>");
                    fields[select.Groups[1].Value] = Attribute(option.Success ? option.Value : Regex.Match(select.Groups[2].Value, "<option[^>]*>").Value, "value");
                }
                // pairs runs name, value, name, value; an odd count throws
                // IndexOutOfRangeException on the last name. Given values override those read from
                // the page, and a null value removes the field, so (name, null) unticks a
                // checkbox.
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    if (pairs[i + 1] == null)
                        fields.Remove(pairs[i]);
                    else
                        fields[pairs[i]] = pairs[i + 1];
                }
                // Posting to _url rather than to a path keeps the post on the port that served the
                // page, even after the site has moved to another port.
                return Load(_client.PostAsync(_url, new FormUrlEncodedContent(fields)).Result);
            }

            /// <summary>The name of the first button or link in the table row that holds the text.</summary>
            public string ControlInRow(string text)
            {
                // First throws InvalidOperationException when no row holds the text. The match
                // runs on raw HTML, so a caller can pass markup such as ">Email<" to match a
                // cell's whole text rather than part of a longer word.
                string row = Regex.Matches(Html, "<tr.*?</tr>", RegexOptions.Singleline).Cast<Match>().First(r => r.Value.Contains(text)).Value;
                // The name comes from a submit button's name attribute or from a link's
                // __doPostBack call, where the quote is encoded as &#39;. A row with neither gives
                // "". Buttons are posted as (name, caption) and links as ("__EVENTTARGET", name).
                return Regex.Match(row, "(?:type=\"submit\" name=\"|__doPostBack\\(&#39;)([^\"&]*)").Groups[1].Value;
            }

            private string Load(HttpResponseMessage response)
            {
                // This throws before _url and Html change, so after a failed request Page and Html
                // still describe the previous page.
                response.EnsureSuccessStatusCode();
                // RequestMessage is the request that was finally answered, so after a redirect to
                // the login page, Page reads /Login.aspx.
                _url = response.RequestMessage.RequestUri;
                return Html = response.Content.ReadAsStringAsync().Result;
            }

            private static string Attribute(string tag, string name)
            {
                // The leading space keeps "value" from matching inside a longer attribute name
                // such as data-value. Only double-quoted values are found, and HtmlDecode turns
                // &amp; into &.
                Match value = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
                return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
            }
        }

        /// <summary>
        /// Returns a new Browser that holds the signed-in session cookie; it stays on whichever
        /// page the login answer leads to.
        /// </summary>
        private static Browser SignedIn()
        {
            var browser = new Browser();
            browser.Get("Login.aspx");
            browser.Post(P + "uxFieldUsername", "SuperAdmin", P + "uxFieldPassword", "1234", P + "uxCommandLogin", "Log In");
            return browser;
        }

        /// <summary>
        /// Reads the whole configuration, changes it and writes all of it back, so settings that
        /// the change does not touch keep their values.
        /// </summary>
        private void Configure(Action<ControlService.EngineConfiguration> change)
        {
            var configuration = _run.Control.GetConfiguration();
            change(configuration);
            _run.Control.SetConfiguration(configuration);
        }

        [Fact]
        public void SignInChecksThePasswordOrPassesThrough()
        {
            // An anonymous request for Default.aspx lands on the login page. A wrong password
            // keeps it there; the right one reaches Default.aspx, whose navigation label lists the
            // locations.
            var browser = new Browser();
            browser.Get("Default.aspx");
            Assert.Equal("/Login.aspx", browser.Page);
            browser.Post(P + "uxFieldUsername", "SuperAdmin", P + "uxFieldPassword", "4321", P + "uxCommandLogin", "Log In");
            Assert.Equal("/Login.aspx", browser.Page);
            browser.Post(P + "uxFieldUsername", "SuperAdmin", P + "uxFieldPassword", "1234", P + "uxCommandLogin", "Log In");
            Assert.Equal("/Default.aspx", browser.Page);
            Assert.Contains("(<span id=\"Nav1_uxLabelLocations\">01,02</span>)", browser.Html);

            // With admin authentication off, a browser without a session gets the location list
            // from the login URL. Authentication is turned back on because later tests sign in.
            Configure(c => c.AdminAuthentication = false);
            try
            {
                Assert.Contains("01,02", new Browser().Get("Login.aspx"));
            }
            finally
            {
                Configure(c => c.AdminAuthentication = true);
            }
        }

        [Fact]
        public void AnUnhandledErrorIsReportedUnderLoggedExceptions()
        {
            string reports = StandInFixture.Site + "/LoggedExceptions";
            // The folder may not exist before the first error is logged, in which case the count
            // starts at zero.
            int before = Directory.Exists(reports) ? Directory.GetFiles(reports).Length : 0;
            var browser = SignedIn();
            // A page that does not exist gets an error status, which Load turns into
            // HttpRequestException. Exactly one new report file must follow.
            Assert.Throws<HttpRequestException>(() => browser.Get("Missing.aspx"));
            Assert.Equal(before + 1, Directory.GetFiles(reports).Length);
        }

        [Fact]
        public void SetupSavesTheFieldsAndSwitchesProcessing()
        {
            var browser = SignedIn();
            browser.Get("Setup/Default.aspx");
            try
            {
                // The sub-instance is saved with its slashes trimmed: "/east/" reads back as
                // "east", both from the configuration and in the reloaded form.
                browser.Post(P + "uxFieldApiSubInstance", "/east/", P + "uxCommandUpdateConfiguration", "Save");
                Assert.Equal("east", _run.Control.GetConfiguration().ApiSubInstance);
                Assert.Contains("value=\"east\"", browser.Get("Setup/Default.aspx"));

                _run.Resend(101);
                browser.Post(P + "uxCommandToggleServiceEnabled", "Start");
                Assert.Contains("started", browser.Html);
                _run.Control.Marking.Wait();
                Assert.Equal(4, _run.Sql("select ProcessingState from LENS_RX_STATE where LENSUNIQUE = 101"));
                Assert.Contains("pickup has been paused", browser.Post(P + "uxCommandPauseService", "Pause"));
                Assert.Contains("being processed", browser.Post(P + "uxCommandPauseService", "Unpause"));
                Assert.Contains("stopped", browser.Post(P + "uxCommandToggleServiceEnabled", "Stop"));
            }
            finally
            {
                // Turns the sub-instance and both processing switches back off, whichever step
                // failed.
                Configure(c => { c.ApiSubInstance = null; c.EnableOrderProcessing = false; c.PauseOrderProcessing = false; });
            }
        }

        [Fact]
        public void SetupMovesTheSiteToANewPortAndBack()
        {
            var browser = SignedIn();
            browser.Get("Setup/Default.aspx");
            try
            {
                // The post returns the form showing 18095, and after that the usual port stops
                // answering. Any exception is accepted because the refused connection arrives as
                // an AggregateException.
                Assert.Contains("value=\"18095\"", browser.Post(P + "uxFieldAdminPortNumber", "18095", P + "uxCommandUpdateConfiguration", "Save"));
                Assert.ThrowsAny<Exception>(() => new Browser().Get("Login.aspx"));
                // The absolute URL overrides BaseAddress. Cookies are not kept per port, so the
                // session signed in on the old port still holds on 18095.
                browser.Get("http://127.0.0.1:18095/Setup/Default.aspx");
                // This post goes to _url, the page on 18095, and moves the site back to its usual
                // port.
                browser.Post(P + "uxFieldAdminPortNumber", StandInFixture.SitePort.ToString(), P + "uxCommandUpdateConfiguration", "Save");
                Assert.Contains("uxFieldUsername", new Browser().Get("Login.aspx"));
            }
            finally
            {
                // Restores the port and restarts the admin site even if a step above stopped
                // halfway.
                Configure(c => c.AdminPortNumber = StandInFixture.SitePort);
                _run.Control.RestartAdmin();
            }
        }

        [Fact]
        public void TheSiteAnswersAfterAspNetRestartsIt()
        {
            new Browser().Get("Login.aspx");
            // Touching Web.config makes ASP.NET restart the application. The five-second wait
            // gives it time to restart before the next request, which must still get the login
            // form.
            File.SetLastWriteTimeUtc(StandInFixture.Site + "/Web.config", DateTime.UtcNow);
            System.Threading.Thread.Sleep(5000);
            Assert.Contains("uxFieldUsername", new Browser().Get("Login.aspx"));
        }

        [Fact]
        public void SetupCreatesTheTablesInANewDataDirectory()
        {
            string data = _run.DataDirectory;
            // Points the data directory at a folder that does not exist yet, so the Setup page
            // must create both the folder and the tables.
            Configure(c => c.DataDirectory = _run.Run + "/fresh/");
            try
            {
                // Made again after the folder is removed, as on the server, where its tables go with it.
                for (int i = 0; i < 2; i++)
                {
                    var browser = SignedIn();
                    browser.Get("Setup/Default.aspx");
                    browser.Post(P + "uxCommandCreateTables", "Create tables");
                    if (i == 0)
                        Directory.Delete(_run.Run + "/fresh", true);
                }
                using (var connector = new Connector(DbConfiguration.PribeTiaConnectionString))
                {
                    var tables = connector.GetDataTable("execute procedure sp_GetTables(null, null, null, 'TABLE')").Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]);
                    // Names are sorted ordinally, with upper case before lower case, so the
                    // expected list depends neither on culture nor on the order the procedure
                    // returns.
                    Assert.Equal(new[] { "LENS_RX_STATE", "LOCATION_STATE", "Queries", "QueryTypes", "UserLocations", "UserRoles", "Users" }, tables.OrderBy(t => t, StringComparer.Ordinal));
                    Assert.Equal("Admin", connector.ExecuteScalar("select RoleName from UserRoles where Id = 1"));
                    Assert.Equal(2, connector.ExecuteScalar("select count(*) from UserRoles"));
                }
            }
            finally
            {
                Configure(c => c.DataDirectory = data);
            }
        }

        [Fact]
        public void DoctorsLinksOneLabDoctorAndCreatesAnother()
        {
            var browser = SignedIn();
            browser.Get("Setup/Doctors.aspx");
            // Edit opens the row for editing; its dropdown groups the lab's doctors under an
            // Active heading.
            browser.Post(browser.ControlInRow("Jones, Mary"), "Edit");
            Assert.Contains("<optgroup label=\"Active\">", browser.Html);
            // The edited row's control names carry its position, ctl02 here and ctl03 below.
            // Choosing 1 links this doctor to lab doctor 1, which the lab then lists with
            // ClientIdentity "2". Choosing 0 makes the site create a new lab doctor, found below
            // by short name with ClientIdentity "1".
            browser.Post(browser.ControlInRow("Jones, Mary"), "Save", P + "uxLayoutDoctors$ctl02$uxFieldSellazaDoctor", "1");
            browser.Post(browser.ControlInRow("Smith, John"), "Edit");
            browser.Post(browser.ControlInRow("Smith, John"), "Save", P + "uxLayoutDoctors$ctl03$uxFieldSellazaDoctor", "0");

            var doctors = ApiConnector.Request<DoctorResult_v2[]>("Doctors/").Result;
            Assert.Equal("2", doctors.Single(d => d.Id == 1).ClientIdentity);
            Assert.Equal("1", doctors.Single(d => d.ShortName == "JSMITH").ClientIdentity);
        }

        [Fact]
        public void MappingSavesAChangedColumn()
        {
            // The mapping file's text is kept and written back afterwards, so the changed column
            // does not outlast the test.
            string mappings = File.ReadAllText("DataMapper.json");
            try
            {
                var browser = SignedIn();
                browser.Get("Setup/Mapping.aspx");
                // Naming the module dropdown as __EVENTTARGET posts it back as a change of
                // selection would, which loads module 1's column pairs.
                browser.Post(P + "uxFieldModule", "1", "__EVENTTARGET", P + "uxFieldModule");
                browser.Post(browser.ControlInRow(">Email<"), "Edit");
                // Only the row being edited contains uxFieldMappedValue, so ControlInRow finds
                // that row's Update button; ctl08 is the row's control name prefix.
                browser.Post(browser.ControlInRow("uxFieldMappedValue"), "Update", P + "uxLayoutGridvewMappingPairs$ctl08$uxFieldMappedValue", "EMAIL2");
                Assert.Equal("EMAIL2", Mapper.GetMapperByMod(MapperModule.Patient).Columns.Single(c => c.Key == "Email").Value);
                browser.Post(browser.ControlInRow(">Gender<"), "Edit");
                // Updating without a value posts the text box as it was rendered, so the Gender
                // column keeps SEX.
                browser.Post(browser.ControlInRow("uxFieldMappedValue"), "Update");
                Assert.Equal("SEX", Mapper.GetMapperByMod(MapperModule.Patient).Columns.Single(c => c.Key == "Gender").Value);
            }
            finally
            {
                File.WriteAllText("DataMapper.json", mappings);
            }
        }

        [Fact]
        public void UsersAddsAUserAndEnablesALocation()
        {
            string data = _run.DataDirectory;
            // Runs the Users page with the data directory given without its trailing slash. The
            // folder is the same either way, so the SQL checks below still find the rows after the
            // path is restored.
            Configure(c => c.DataDirectory = data.TrimEnd('/'));
            try
            {
                var browser = SignedIn();
                browser.Get("Users.aspx");
                browser.Post("__EVENTTARGET", P + "test");
                // A user saved without a role is refused with an error alert; the next post gives
                // role 2.
                Assert.Contains("alert-danger", browser.Post(P + "uxFieldUserName", "norole", P + "uxFieldUserPassword", "pw", P + "uxCommandSaveNewUser", "Save"));
                browser.Post(P + "uxFieldUserName", "frontdesk", P + "uxFieldUserPassword", "pw", P + "uxFieldNewRoleIdDropDown", "2", P + "uxCommandSaveNewUser", "Save");
                // Opens the new user through its row's link; the stored password must not be
                // rendered.
                browser.Post("__EVENTTARGET", browser.ControlInRow("frontdesk"));
                Assert.DoesNotContain(">pw<", browser.Html);
                // Ticks the first location row's enabled box and saves the location changes.
                browser.Post(P + "uxLayoutUserLocations$ctl02$uxUserEnabled", "on", P + "uxCommandSaveLocationChanges", "Save");
            }
            finally
            {
                Configure(c => c.DataDirectory = data);
            }

            // The cast to int unboxes the scalar, so it must come back as an Int32.
            int user = (int)_run.Sql("select Id from Users where UserName = 'frontdesk'");
            Assert.Equal(2, _run.Sql("select RoleID from Users where Id = " + user));
            Assert.Equal(true, _run.Sql("select IsActive from UserLocations where LocationID = 1 and UserId = " + user));
        }

        [Fact]
        public void HistoryFiltersTheStatesAndResends()
        {
            // Puts order 102 in the Error state with the message "rejected" and gives it a lab
            // order number, so History has a row to filter and resend.
            _run.Resend(102);
            Order.MarkedForPickup(102);
            Order.SetOrderState(Order.GetStateId(102), ProcessingState.Error, "rejected");
            TelmeNix.Data.Odbc.Connector.ExecuteNonQuery(DbConfiguration.CompulinkDsnConnectionString, "update LENS_RX set LABORDER = '77' where LENSUNIQUE = 102");

            var browser = SignedIn();
            Assert.Contains("rejected", browser.Get("Orders/History.aspx"));
            // The null value leaves the Error checkbox out of the form, and naming it as
            // __EVENTTARGET posts it back as a click would, so the rejected row disappears. The
            // next post ticks the box again.
            Assert.DoesNotContain("rejected", browser.Post("__EVENTTARGET", P + "uxFieldVisibilityOptions$1", P + "uxFieldVisibilityOptions$1", null));
            browser.Post("__EVENTTARGET", P + "uxFieldVisibilityOptions$1", P + "uxFieldVisibilityOptions$1", "Error");
            // Resend deletes the order's state row and clears LABORDER, as the two checks below
            // show.
            browser.Post(browser.ControlInRow("rejected"), "Resend");

            Assert.Equal(0, _run.Sql("select count(*) from LENS_RX_STATE where LENSUNIQUE = 102"));
            Assert.Equal(DBNull.Value, TelmeNix.Data.Odbc.Connector.ExecuteScalar(DbConfiguration.CompulinkDsnConnectionString, "select LABORDER from LENS_RX where LENSUNIQUE = 102"));
        }

        [Fact]
        public void LogViewShowsSortsViewsAndDownloads()
        {
            // The second entry has two detail lines, one holding < and > that must be
            // HTML-encoded. The third entry's message runs past 100 characters, so the page cuts
            // it.
            File.WriteAllText("log.txt", "2026-12-14 06:30:23,922 [1] DEBUG - first entry\n2026-12-14 06:30:24,000 [7] ERROR - second entry\n   at its detail line\n   in Send(List<int>) /src/order-line.cs\n"
                + "2026-12-14 06:30:25,000 [7] INFO  - third entry" + new string('.', 100) + "\n");
            try
            {
                var browser = SignedIn();
                browser.Get("DevTools/LogView.aspx");
                // Entries are listed newest first; the second entry is one second later than the
                // first, so it comes first.
                Assert.True(browser.Html.IndexOf("second entry") < browser.Html.IndexOf("first entry"));
                // An entry without detail lines has no View control in its row, so ControlInRow
                // returns "".
                Assert.Equal("", browser.ControlInRow("first entry"));
                browser.Post(browser.ControlInRow("second entry"), "View");
                // Detail lines are indented by four non-breaking spaces ahead of their own leading
                // spaces.
                Assert.Contains("&nbsp;&nbsp;&nbsp;&nbsp;   at its detail line", browser.Html);
                Assert.Contains("&nbsp;&nbsp;&nbsp;&nbsp;   in Send(List&lt;int&gt;)", browser.Html);
                // A message is cut to 100 characters plus "...". " third entry" is 12 characters,
                // so 88 dots fit before the ellipsis.
                Assert.Contains("> third entry" + new string('.', 88) + "...<", browser.Html);
                // A grid post-back with the argument Sort$Thread sorts by thread in ascending
                // order, so the entry on thread 1 moves ahead of the one on thread 7.
                browser.Post("__EVENTTARGET", P + "uxLayoutLogGrid", "__EVENTARGUMENT", "Sort$Thread");
                Assert.True(browser.Html.IndexOf("> first entry") < browser.Html.IndexOf("> second entry"));
                // Download answers with the raw file, starting with its first line unchanged.
                Assert.StartsWith("2026-12-14 06:30:23,922 [1] DEBUG - first entry", browser.Post(P + "uxButtonDownload", "Download"));
            }
            finally
            {
                File.Delete("log.txt");
            }
        }

        [Fact]
        public void QueryRunsASelectBehindItsPassword()
        {
            // Takes the query password from the page's own source, so the test keeps working if
            // the password changes.
            string password = Regex.Match(File.ReadAllText(StandInFixture.Site + "/DevTools/Query.aspx.cs"), "uxFieldQueryPassword.Text != \"([^\"]*)\"").Groups[1].Value;
            var browser = SignedIn();
            browser.Get("DevTools/Query.aspx");
            Assert.Contains("<td>102</td><td>SELLAZA</td>", browser.Post(P + "uxFieldQuery", "select LENSUNIQUE, LAB from LENS_RX", P + "uxFieldQueryPassword", password, P + "uxCommandQuery", "Run"));
            Assert.Contains("Password Incorrect", browser.Post(P + "uxFieldQuery", "select LENSUNIQUE from LENS_RX", P + "uxFieldQueryPassword", "wrong", P + "uxCommandQuery", "Run"));
            // Delete and truncate are refused by keyword even when the password is right.
            Assert.Contains("Keyword \"delete\" not allowed", browser.Post(P + "uxFieldQuery", "delete from LENS_RX", P + "uxFieldQueryPassword", password, P + "uxCommandQuery", "Run"));
            Assert.Contains("Keyword \"truncate\" not allowed", browser.Post(P + "uxFieldQuery", "truncate table LENS_RX", P + "uxFieldQueryPassword", password, P + "uxCommandQuery", "Run"));
            // The row count button reports how many rows the select returns instead of the rows
            // themselves.
            Assert.Contains("<td>2 rows</td>", browser.Post(P + "uxFieldQuery", "SELECT LENSUNIQUE FROM LENS_RX", P + "uxFieldQueryPassword", password, P + "uxCommandGetRowCount", "Row count"));
        }
    }
}
