namespace PribeTia.Admin
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox uxFieldUsername;

        protected global::System.Web.UI.WebControls.TextBox uxFieldPassword;

        protected global::System.Web.UI.WebControls.Button uxCommandLogin;
    }
}
