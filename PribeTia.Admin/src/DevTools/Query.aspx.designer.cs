namespace PribeTia.Admin.DevTools
{
    public partial class Query
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox uxFieldQuery;

        protected global::System.Web.UI.WebControls.TextBox uxFieldQueryPassword;

        protected global::System.Web.UI.WebControls.Button uxCommandQuery;

        protected global::System.Web.UI.WebControls.Button uxCommandGetRowCount;

        protected global::System.Web.UI.WebControls.GridView uxLayoutData;
    }
}
