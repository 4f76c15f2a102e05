namespace PribeTia.Admin
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::PribeTia.Admin.UserControls.Nav Nav1;
    }
}
