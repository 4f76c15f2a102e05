/*
 * Tests library pieces in isolation, without the shared fixture. They cover the type guard on the
 * SqlClient connector, CSS class string handling, option grouping in the drop-down adapter, fuzzy
 * Equals on address and phone results, and the data-annotation rules on request contracts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SysaRio.Api.DataTransfer;
using TelmeNix.ComponentModel.DataAnnotations.Extensions;
using TelmeNix.Web.UI;
using TelmeNix.Web.UI.WebControls.Adapters;
using Xunit;

namespace PribeTia.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SqlClientConnectorRefusesAForeignCommand()
        {
            using (var connector = new TelmeNix.Data.SqlClient.Connector("Server=127.0.0.1;Database=none"))
            {
                // The SqlClient connector refuses an OdbcCommand with InvalidOperationException in
                // both GetDataSet and ExecuteNonQuery.
                var error = Assert.Throws<InvalidOperationException>(() => connector.GetDataSet(new OdbcCommand("select 1")));
                Assert.Equal("SqlClient Connector expects SqlCommand", error.Message);
                Assert.Throws<InvalidOperationException>(() => connector.ExecuteNonQuery(new OdbcCommand("select 1")));
            }
        }

        [Fact]
        public void CssClassCollectionAddsOnceAndReplaces()
        {
            // Adding a class that is already present or a blank one changes nothing, and Replace
            // swaps one class for another; the result converts implicitly to a string.
            string css = new CssClassCollection("alert hidden").Add("alert").Add(" ").Replace("hidden", "shown");
            Assert.Equal("alert shown", css);
            // A null source converts to an empty string.
            Assert.Equal(string.Empty, (string)new CssClassCollection(null));
        }

        /// <summary>
        /// Subclasses the adapter so the test can call its protected RenderContents directly on a
        /// list.
        /// </summary>
        private class TestAdapter : DropDownListAdapter
        {
            public void Render(DropDownList list, HtmlTextWriter writer)
            {
                var hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // Binds the adapter to the list by setting ControlAdapter's private control field,
                // which the adapter reads as its control.
                typeof(System.Web.UI.Adapters.ControlAdapter).GetField("control", hidden).SetValue(this, list);
                // Mono lets event validation be registered only while the page renders.
                typeof(ClientScriptManager).GetField("_pageInRender", hidden).SetValue(list.Page.ClientScript, true);
                RenderContents(writer);
            }
        }

        [Fact]
        public void DropDownListAdapterGroupsNeighbouringItems()
        {
            var page = new Page();
            var list = new DropDownList { ID = "doctors" };
            page.Controls.Add(list);
            // Each entry is "value:group"; an empty group leaves the item without an optgroup
            // attribute.
            foreach (var entry in new[] { "a:Active", "b:Active", "c:Inactive", "d:", "e:New \"<A&B>\"" })
            {
                var item = new ListItem(entry.Split(':')[0]);
                if (entry.Split(':')[1] != "")
                    item.Attributes.Add("optgroup", entry.Split(':')[1]);
                list.Items.Add(item);
            }
            list.Items[1].Selected = true;
            var text = new StringWriter();
            new TestAdapter().Render(list, new HtmlTextWriter(text));
            string html = text.ToString().Replace(Environment.NewLine, "");
            // Neighbouring items with the same group share one optgroup, an ungrouped item is
            // rendered outside any group, and the label is HTML-encoded (quote, < and &, but not
            // >) while the options keep their optgroup attribute.
            Assert.Equal("<optgroup label=\"Active\"><option value=\"a\" optgroup=\"Active\">a</option><option value=\"b\" selected=\"selected\" optgroup=\"Active\">b</option></optgroup>"
                + "<optgroup label=\"Inactive\"><option value=\"c\" optgroup=\"Inactive\">c</option></optgroup><option value=\"d\">d</option>"
                + "<optgroup label=\"New &quot;&lt;A&amp;B>&quot;\"><option value=\"e\" optgroup=\"New &quot;&lt;A&amp;B>&quot;\">e</option></optgroup>", html);
        }

        [Fact]
        public void AddressAndPhoneResultsMatchFuzzily()
        {
            var stored = new AddressResult { CountryCode = 840, Lines = new[] { "12 Oak St", "Springfield, IL  62701" } };
            // Line order and letter case are ignored when comparing addresses.
            Assert.True(new AddressResult { CountryCode = 840, Lines = new[] { "Springfield, IL  62701", "12 OAK ST" } }.Equals(stored));
            Assert.False(new AddressResult { CountryCode = 840, Lines = new[] { "99 Elm Ave", "Chicago, IL  60601" } }.Equals(stored));
            // Addresses in different countries are not equal even with identical lines.
            Assert.False(new AddressResult { CountryCode = 124, Lines = stored.Lines }.Equals(stored));
            // Two addresses with no country code compare equal.
            Assert.True(new AddressResult { Lines = stored.Lines }.Equals(new AddressResult { Lines = stored.Lines }));

            var phone = new PhoneResult { PhoneTypeId = 2, Number = "5551234567" };
            // A number one digit off still matches, while a different phone type or a wholly
            // different number does not.
            Assert.True(new PhoneResult { PhoneTypeId = 2, Number = "5551234568" }.Equals(phone));
            Assert.False(new PhoneResult { PhoneTypeId = 3, Number = "5551234567" }.Equals(phone));
            Assert.False(new PhoneResult { PhoneTypeId = 2, Number = "8009990000" }.Equals(phone));
        }

        [Fact]
        public void ContractsValidateTheirOwnRules()
        {
            var validator = new DevTrends.WCFDataAnnotations.DataAnnotationsObjectValidator();
            var person = new PersonRequest { FirstName = "Ann", LastName = "Lee", DateOfBirth = DateTime.MinValue, Gender = "m" };
            // This person has exactly two rule violations.
            Assert.Equal(2, validator.Validate(person, true).Count());
            // A blank patient request breaks only one rule: DateStarted is required.
            Assert.Equal("The DateStarted field is required.", validator.Validate(new PatientRequest(), true).Single().ErrorMessage);
            var configuration = new ExplicitConfiguration { ClientProductName = "A", ClientIdentity = "B", BaseCurve = 8.6m, Diameter = 14.2m, Cylinder = 0.75m, Axis = 181 };
            // Validation reports the mutual-exclusion rule, a positive cylinder (it must be below
            // 0) and an axis of 181 (it must be at most 180).
            var messages = validator.Validate(configuration, true).Select(r => r.ErrorMessage).ToArray();
            Assert.Contains("ProductName and ClientProductId are mutually exclusive fields", messages);
            Assert.Contains("The value has to be less than 0.", messages);
            Assert.Contains("The value has to be less than or equal to 180.", messages);
        }
    }
}
