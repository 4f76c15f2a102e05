namespace PribeTia.Admin.DevTools
{
    public partial class LogView
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label uxLabelLogFileTime;

        protected global::System.Web.UI.WebControls.Button uxButtonOpen;

        protected global::System.Web.UI.WebControls.Button uxButtonDownload;

        protected global::System.Web.UI.WebControls.Button uxButtonRefresh;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxLabelOverflowView;

        protected global::System.Web.UI.WebControls.GridView uxLayoutLogGrid;
    }
}
