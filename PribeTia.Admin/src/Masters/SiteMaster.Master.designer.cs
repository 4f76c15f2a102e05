namespace PribeTia.Admin.Masters
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::PribeTia.Admin.UserControls.NewNav nav;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMessageParent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMessageChild;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder content;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder footer;

        protected global::PribeTia.Admin.UserControls.Footer Foot1;
    }
}
