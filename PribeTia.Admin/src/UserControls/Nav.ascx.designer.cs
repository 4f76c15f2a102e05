namespace PribeTia.Admin.UserControls
{
    public partial class Nav
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl adminOnly;

        protected global::System.Web.UI.WebControls.HyperLink uxCommandSetup;

        protected global::System.Web.UI.WebControls.HyperLink uxCommandLocations;

        protected global::System.Web.UI.WebControls.HyperLink uxCommandProducts;

        protected global::System.Web.UI.WebControls.HyperLink uxCommandDoctors;

        protected global::System.Web.UI.WebControls.HyperLink uxCommandOrderHistory;

        protected global::System.Web.UI.WebControls.Literal uxCommandUserName;

        protected global::System.Web.UI.WebControls.Label uxLabelLocations;

        protected global::System.Web.UI.WebControls.Literal Feedback;
    }
}
