namespace PribeTia.Admin.Masters
{
    public partial class Login
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl message;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl success;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl info;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl warning;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl danger;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder content;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder footer;

        protected global::PribeTia.Admin.UserControls.Footer Foot1;
    }
}
