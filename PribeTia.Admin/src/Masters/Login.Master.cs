/*
 * Master page for the login screens: to show a success alert, callers unhide the message and
 * success elements and write a bold title plus text into the success element.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PribeTia.Admin.Masters
{
    public partial class Login : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        public void ShowSuccessMessage(string title, string mes)
        {

            RemoveCssClass(this.message, "hidden");
            RemoveCssClass(this.success, "hidden");

            this.success.InnerHtml = "<strong>" + title + "</strong> " + mes;

        }
        public static void RemoveCssClass(HtmlControl control, string cssClassName)
        {
            string controlCssClassValue = control.Attributes["class"];

            // Replace removes every raw-text occurrence of the name, even one inside a longer
            // class name; a missing class attribute makes this throw.
            controlCssClassValue = controlCssClassValue.Replace(cssClassName, string.Empty);

            control.Attributes["class"] = controlCssClassValue;
        }
    }
}
