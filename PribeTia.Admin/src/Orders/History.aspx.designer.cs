namespace PribeTia.Admin.Orders
{
    public partial class History
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.CheckBoxList uxFieldVisibilityOptions;

        protected global::System.Web.UI.WebControls.Button uxCommandRefresh;

        protected global::System.Web.UI.WebControls.DataGrid uxLayoutOrderHistory;
    }
}
