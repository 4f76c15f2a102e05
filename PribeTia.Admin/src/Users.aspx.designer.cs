namespace PribeTia.Admin
{
    public partial class Users
    {
        protected global::System.Web.UI.WebControls.Panel pnlAllUsers;

        protected global::System.Web.UI.WebControls.DataGrid uxLayoutUsers;

        protected global::System.Web.UI.HtmlControls.HtmlButton test;

        protected global::System.Web.UI.WebControls.Panel pnlEditUser;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnUId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnUN;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnUP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnRoleID;

        protected global::System.Web.UI.WebControls.GridView uxLayoutUserLocations;

        protected global::System.Web.UI.WebControls.Button uxCommandSaveLocationChanges;

        protected global::System.Web.UI.WebControls.Panel pnlNewUser;

        protected global::System.Web.UI.WebControls.TextBox uxFieldUserName;

        protected global::System.Web.UI.WebControls.TextBox uxFieldUserPassword;

        protected global::System.Web.UI.WebControls.DropDownList uxFieldNewRoleIdDropDown;

        protected global::System.Web.UI.WebControls.Button uxCommandSaveNewUser;
    }
}
