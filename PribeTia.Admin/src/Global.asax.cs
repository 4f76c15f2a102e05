/*
 * Catches every unhandled application error and passes the server's last exception to
 * Logging.TrySendException.
 */
using PribeTia.Exceptions;
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace PribeTia.Admin
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Error(object sender, EventArgs e)
        {
            Logging.TrySendException(Server.GetLastError());
        }
    }
}
