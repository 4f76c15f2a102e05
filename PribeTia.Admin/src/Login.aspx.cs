/*
 * Signs users into the admin site with Forms authentication against the credentials kept in
 * Web.config. Every page load first asks the engine control service for its configuration. When
 * admin authentication is turned off there, the page signs in as the super admin without a prompt.
 * Otherwise the login button passes the typed name and password to SetUserSession. On success,
 * SetUserSession issues a persistent auth cookie, redirects to the requested page, and stores the
 * user's locations and name in session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.Configuration;


using PribeTia.Admin.Methods;

namespace PribeTia.Admin
{
    public partial class Login : System.Web.UI.Page
    {
        #region Fields (2) 

        /// <summary>
        /// Used as the sign-in name and, lowered, as the key into the credentials list.
        /// </summary>
        private const string SuperAdminUN = "SuperAdmin";

        // The pass-through signs in with the super admin's password from Web.config's credentials,
        // where user names are kept in lower case.
        private static string SuperAdminPW
        {
            get { return ((AuthenticationSection)WebConfigurationManager.GetSection("system.web/authentication")).Forms.Credentials.Users[SuperAdminUN.ToLowerInvariant()].Password; }
        }

        #endregion Fields 

        #region Methods (4) 

        // Protected Methods (4) 

        protected void Login_Click(object sender, EventArgs e)
        {
            string UserName = uxFieldUsername.Text;
            string UserPassword = uxFieldPassword.Text;            
            SetUserSession(UserName, UserPassword);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every load, postbacks included, so the engine configuration is fetched each
            // time.
            SuperAdminPassthrough();
        }

        protected void SetUserSession(string un, string pw)
        {
            // A failed check leaves the session untouched and the page renders again.
            if (FormsAuthentication.Authenticate(un, pw))
            {
                // The second argument makes the authentication cookie persistent.
                FormsAuthentication.RedirectFromLoginPage(un, true);

                // Locations are read from appSettings under the user name exactly as it was
                // entered.
                Session["Locations"] = WebConfigurationManager.AppSettings[un].ToString();
                Session["Test"] = "Testing"; 

                Session.Add("Username", un);
            }                        
          }

        protected void SuperAdminPassthrough()
        {
            using (ControlService.EngineControlServiceClient xClient = ControlService.EngineControlServiceClient.Create())
            {
                ControlService.EngineConfiguration xEngineConfig = xClient.GetConfiguration();

                if (!xEngineConfig.AdminAuthentication)
                {
                    SetUserSession(SuperAdminUN, SuperAdminPW);
                }
            }
        }

        #endregion Methods 
    }
}
