namespace PribeTia.Admin.UserControls
{
    public partial class NewNav
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navSetup;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Li1;

        protected global::System.Web.UI.WebControls.Literal navCurrentUser;
    }
}
