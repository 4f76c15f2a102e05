/*
 * Master page for the admin screens that shows Bootstrap-style alerts in one message area: a
 * hidden parent element is unhidden and its child element receives the alert markup. SetAlert
 * appends to whatever the child already holds, so several alerts raised in one request stack up,
 * while ClearAlert hides the parent and empties the child. The Set...Message methods replace the
 * child's content instead of appending to it. The two static helpers edit the class attribute as
 * text and are used by all the alert methods.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PribeTia.Admin.Masters
{

    public partial class SiteMaster : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Replaces whatever the child holds with one success-styled alert from the literal markup,
        /// unhides the area and always returns true.
        /// </summary>
        public bool SetSuccessMessage(string title, string mes)
        {
            var alertHtml = "<div class=\"alert alert-success alert-dismissible fade show\" role=\"alert\">" +
                      "  <button type=\"button\" class=\"close\" data-dismiss=\"alert\" aria-label=\"Close\">" +
                      "    <span aria-hidden=\"true\">&times;</span>" +
                      "  </button>" +
                      "  <strong>Holy guacamole!</strong> You should check in on some of those fields below." +
                      "</div>";
            RemoveCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = alertHtml;
            return true;
        }

        /// <summary>
        /// Same as the success variant but with the warning style; any alerts already in the child
        /// are overwritten.
        /// </summary>
        public bool SetWarningMessage(string pStrongTitle, string pWarningMessage)
        {
            var alertHtml = "<div class=\"alert alert-warning alert-dismissible fade show\" role=\"alert\">" +
                      "  <button type=\"button\" class=\"close\" data-dismiss=\"alert\" aria-label=\"Close\">" +
                      "    <span aria-hidden=\"true\">&times;</span>" +
                      "  </button>" +
                      "  <strong>Holy guacamole!</strong> You should check in on some of those fields below." +   
                      "</div>";
            RemoveCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = alertHtml;
            return true;
        }

        /// <summary>
        /// Danger-styled counterpart; like the other fixed alerts, it discards anything SetAlert
        /// appended earlier.
        /// </summary>
        public bool SetDangerMessage(string pStrongTitle, string pWarningMessage)
        {
            var alertHtml = "<div class=\"alert alert-danger alert-dismissible fade show\" role=\"alert\">" +
                      "  <button type=\"button\" class=\"close\" data-dismiss=\"alert\" aria-label=\"Close\">" +
                      "    <span aria-hidden=\"true\">&times;</span>" +
                      "  </button>" +
                      "  <strong>Holy guacamole!</strong> You should check in on some of those fields below." +
                      "</div>";
            RemoveCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = alertHtml;
            return true;
        }
        public bool SetInfoMessage(string pStrongTitle, string pWarningMessage)
        {
            var alertHtml = "<div class=\"alert alert-info alert-dismissible fade show\" role=\"alert\">" +
                      "  <button type=\"button\" class=\"close\" data-dismiss=\"alert\" aria-label=\"Close\">" +
                      "    <span aria-hidden=\"true\">&times;</span>" +
                      "  </button>" +
                      "  <strong>Holy guacamole!</strong> You should check in on some of those fields below." +
                      "</div>";
            RemoveCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = alertHtml;
            return true;
        }

        /// <summary>
        /// bootAlertType becomes the suffix of the alert- class, so "danger" gives alert-danger, as
        /// BindOrderHistory passes. Title and message go into the markup as given, so callers
        /// encode any text that must not be read as HTML, as the order history page does with
        /// exception messages.
        /// </summary>
        public bool SetAlert(string bootAlertType, string title, string message)
        {
            // Keeping the earlier content lets alerts accumulate; only ClearAlert or a
            // Set...Message call resets it.
            var prevMessageCopy = this.divMessageChild.InnerHtml;

            var alertHtml = "<div class=\"alert alert-" + bootAlertType + " alert-dismissible fade show\" role=\"alert\">" +
                      "  <button type=\"button\" class=\"close\" data-dismiss=\"alert\" aria-label=\"Close\">" +
                      "    <span aria-hidden=\"true\">&times;</span>" +
                      "  </button>" +
                      "  <strong>" + title + " </strong> " + message +
                      "</div>";

            RemoveCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = prevMessageCopy + alertHtml;
            return true;
        }
        public bool ClearAlert()
        {
            // AddCssClass keeps the name once at the end, so repeated ClearAlert calls do not pile
            // up hidden classes.
            AddCssClass(this.divMessageParent, "hidden");
            this.divMessageChild.InnerHtml = "";
            return true;
        }
        public static void RemoveCssClass(HtmlControl control, string cssClassName)
        {
            string controlCssClassValue = control.Attributes["class"];

            // This is raw text replacement: removing "hidden" from "row hidden" leaves "row ", and
            // it would also cut the text out of a longer class name. A null class attribute
            // throws.
            controlCssClassValue = controlCssClassValue.Replace(cssClassName, string.Empty);

            control.Attributes["class"] = controlCssClassValue;
        }

        public static void AddCssClass(HtmlControl control, string cssClassName)
        {
            // Splits the current classes on spaces, drops empty entries and any copy of the name
            // (Except also removes duplicates of the rest), then appends the name once. For
            // example, "a  hidden b" becomes "a b hidden". A null class attribute makes Split
            // throw.
            control.Attributes.Add("class",
                string.Join(" ",
                    control
                        .Attributes["class"]
                        .Split(' ')
                        .Except(new[] { "", cssClassName })
                        .Concat(new[] { cssClassName }).ToArray()));
        }
    }
}
