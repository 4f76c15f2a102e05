using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PribeTia.Admin.UserControls
{
public partial class NewNav : System.Web.UI.UserControl
{
    public string[] Locations { get; set; }
    public string un { get; set; }
    public bool IsSuperAdmin { get; set; }
    protected void Page_Load(object sender, EventArgs e)
    {
        CheckSession();
    }

    /// <summary>
    /// Confirm if User has access and select the nav to load
    /// </summary>
    protected void CheckSession()
    {
        CheckSessionUserName();
        CheckLocations();
        ShowAdmin();
    }

    /// <summary>
    /// check username of person logged in.
    /// </summary>
    protected void CheckSessionUserName()
    {
        //Get username from session
        if (!string.IsNullOrEmpty(Session["Username"] as string))
        {
            //Set property of User
            un = Session["Username"].ToString();
            navCurrentUser.Text = un;

            //Is user Super Admin to get more menu options
            IsSuperAdmin = (un == "SuperAdmin" ? true : false);
        }
    }
    /// <summary>
    /// Check if Location available in session to load list of location defines. if not found it will redirect to login page.
    /// </summary>
    protected void CheckLocations()
    {
        //Get locations from session
        if (!string.IsNullOrEmpty(Session["Locations"] as string))
        {
            String locationString = Session["Locations"].ToString();
            //Load string into an array so that we check if yes or no we need to show location on nav
            Locations = locationString.Split(',');
        }
        else
        {
            //Go to login page if there is no location information in the session.
            Response.Redirect("/Login.aspx");
        }

    }
    /// <summary>
    /// Show the nav of the s
    /// </summary>
    protected void ShowAdmin()
    {
        //if admin show extra nav fo advanced users.
        if (IsSuperAdmin)
        {
            navSetup.Visible = true;
        }
    }


}
}
