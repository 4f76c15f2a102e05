/*
 * Code-behind for the login user control; its empty Page_Load adds no behavior.
 */
using System;

namespace PribeTia.Admin.UserControls
{
    public partial class Login : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
