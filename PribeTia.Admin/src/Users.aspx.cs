/*
 * Manages admin users: it lists them, shows one user's details and location permissions, and adds
 * new users. Users and their location grants are kept in tables named by file path under the
 * engine's data directory. Each query first fetches the engine configuration to find that
 * directory, then runs SQL text through Connector or Utils.RunPribeTiaSqlbool. The first load
 * fills the user grid. Choosing Edit shows a checkbox grid of order-processing locations merged
 * with the user's grants. Saving compares each checkbox with its bound value and inserts or
 * deletes UserLocations rows. The add-user panel binds roles, inserts a Users row and returns to
 * the list.
 */
using PribeTia.Admin.Methods;
using PribeTia.ControlService;
using PribeTia.Data.Sybase;
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using static PribeTia.Admin.Methods.Utils;
using TelmeNix.Text;

namespace PribeTia.Admin
{
    public partial class Users : System.Web.UI.Page
    {

        #region Fields (1) 

        /// <summary>
        /// Set by UpdateLocations from the edit panel's id span; 0 means no user is being edited.
        /// </summary>
        public int editingUserId = 0;

        #endregion Fields 

        #region Methods (26) 

        // Protected Methods (23) 

        protected void BindControls()
        {
            // Only the user list is bound up front; the edit and new-user panels are filled when
            // asked for.
            this.DisplayAllUsers();
        }

        /// <summary>
        /// Fills the location grid with each location that has order processing enabled, each
        /// marked with whether this user holds it.
        /// </summary>
        protected void BindLocations(int userId, UserInfo ud)
        {
            List<Utils.Location> sellazaLocs = Utils.GetLocationMap();
            List<Utils.Location> allLocs = sellazaLocs.Where(x => x.EnableOrderProcessing == true).ToList();
            List<UserLocation> usrLocs = ud.UserLocations;

            // MergeUsersLocations walks only the filtered locations, so when none have order
            // processing the merge is empty even if the user holds some.
            if (0 < usrLocs.Count || 0 < allLocs.Count)
            {
                var merg = MergeUsersLocations(allLocs, usrLocs);
                // An empty merge leaves the grid unbound, so it keeps whatever rows it held
                // before.
                if (0 < merg.Count)
                {
                    this.uxLayoutUserLocations.DataSource = merg;
                    this.uxLayoutUserLocations.DataBind();
                }
            }
        }

        /// <summary>
        /// Binds all roles by name and id; with 0 a placeholder goes first, otherwise the given
        /// role id is selected.
        /// </summary>
        protected void BindRoleDropDown(int selectedValue, DropDownList ddl)
        {

            ddl.DataSource = Utils.GetAllRoles();
            ddl.DataTextField = "RoleName";
            ddl.DataValueField = "Id";
            ddl.DataBind();
            // The inserted placeholder's value equals its text, so it fails int parsing in
            // uxCommandSaveNewUser_Click, which reports a missing role.
            if (selectedValue == 0)
                ddl.Items.Insert(0, " ~ Select ONE ~");
            else
                ddl.SelectedValue = selectedValue.ToString();

        }


        /// <summary>
        /// Switches to the edit panel and shows one user's details and location grid.
        /// </summary>
        protected void BindUserData(int userId)
        {
            this.HideAllPanels();
            this.pnlEditUser.Visible = true;
            UserInfo ud = Utils.GetUserInfo(userId);
            this.spnUId.InnerText = ud.UserId.ToString();
            this.spnUN.InnerText = ud.UserName;
            // A fixed row of asterisks is displayed rather than the password.
            this.spnUP.InnerText = "********";
            // Role id 1 shows as Admin; every other id, including 0, shows as User.
            this.spnRoleID.InnerText = ud.RoleId == 1 ? "Admin" : "User";
            this.BindLocations(userId, ud);

        }


        /// <summary>
        /// Grants a location by inserting an active UserLocations row and returns whatever
        /// RunPribeTiaSqlbool reports.
        /// </summary>
        protected static bool AddUserLocationPermissions(int locationId, int userId)
        {
            EngineConfiguration xEngineConfig = null;
            using (EngineControlServiceClient xClient = EngineControlServiceClient.Create())
            {
                xEngineConfig = xClient.GetConfiguration();
            }

            StringBuilder sb = new StringBuilder(1024);
            // The table is named by its full file path, in double quotes, inside the SQL text.
            FileInfo xUserLocationsFileInfo = new FileInfo(xEngineConfig.DataDirectory + "\\UserLocations");

            sb.AppendLine(" INSERT INTO ");
            sb.AppendLine(" \"{0}\"", xUserLocationsFileInfo.FullName);
            sb.AppendLine(" (UserId, LocationID, IsActive) ");
            // Both ids are ints and are formatted straight into the statement; IsActive is always
            // written as 1.
            sb.AppendLine(" VALUES ({0},{1},1) ", userId, locationId);
            return Utils.RunPribeTiaSqlbool(sb.ToString());

        }

        protected void DisplayAllUsers()
        {
            // Only the first two columns of the users table reach the grid.
            this.uxLayoutUsers.DataSource = RemoveColumns(this.GetUsers());
            this.uxLayoutUsers.DataBind();
        }

        /// <summary>
        /// Reads the user's UserLocations rows; if the query throws, it returns null.
        /// </summary>
        protected DataTable GetLocationsDtByUserId(int userId)
        {
            EngineConfiguration xEngineConfig = null;
            using (EngineControlServiceClient xClient = EngineControlServiceClient.Create())
            {
                xEngineConfig = xClient.GetConfiguration();
            }

            using (Connector xConnector = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                StringBuilder sb = new StringBuilder(1024);
                FileInfo xUserLocationsFileInfo = new FileInfo(xEngineConfig.DataDirectory + "\\UserLocations");
                sb.AppendLine("select * from ");
                sb.AppendLine(" \"{0}\" [us]", xUserLocationsFileInfo.FullName);
                sb.AppendLine(" where UserID = {0} ", userId);
                DataTable dt = null;
                try
                {
                    dt = xConnector.GetDataTable(sb);
                }
                catch (Exception) { }
                return dt;
            }

        }

        /// <summary>
        /// Projects each row into a UserLocation holding its location id, active flag and row id.
        /// </summary>
        protected List<UserLocation> GetLocationsListByUserId(int userId)
        {


            DataTable dt = this.GetLocationsDtByUserId(userId);

            return dt.Rows.Cast<DataRow>().Select(dr => new UserLocation
            {
                MyId = (int)dr["LocationId"],
                UserEnabled = (bool?)dr["IsActive"],
                UserLocationId = (int?)dr["Id"]
            }).ToList();
        }

        /// <summary>
        /// Loads users from the Users table; on any query exception it returns null.
        /// </summary>
        protected DataTable GetUsers()
        {
            EngineConfiguration xEngineConfig = null;
            using (EngineControlServiceClient xClient = EngineControlServiceClient.Create())
            {
                xEngineConfig = xClient.GetConfiguration();
            }

            using (Connector xConnector = new Connector(DbConfiguration.PribeTiaConnectionString))
            {
                StringBuilder sb = new StringBuilder(1024);
                FileInfo xUsersFileInfo = new FileInfo(xEngineConfig.DataDirectory + "\\Users");
                sb.AppendLine("select * from ");
                sb.AppendLine("	\"{0}\" [st]", xUsersFileInfo.FullName);

                // Rows with id 1 or lower are left out of the list.
                sb.AppendLine(" WHERE id > 1");
                DataTable dt = null;
                try
                {
                    dt = xConnector.GetDataTable(sb);
                }
                catch (Exception) { }
                return dt;


            }
        }

        /// <summary>
        /// Called before one panel is shown, so only that panel ends up visible.
        /// </summary>
        protected void HideAllPanels()
        {
            this.pnlAllUsers.Visible = false;
            this.pnlEditUser.Visible = false;
            this.pnlNewUser.Visible = false;
        }

        /// <summary>
        /// Revokes a grant by deleting its UserLocations row by row id, not by user and location.
        /// </summary>
        protected static bool RemoveUserLocationPermissions(int userLocationId)
        {
            EngineConfiguration xEngineConfig = null;
            using (EngineControlServiceClient xClient = EngineControlServiceClient.Create())
            {
                xEngineConfig = xClient.GetConfiguration();
            }

            StringBuilder sb = new StringBuilder(1024);
            FileInfo xUserLocationsFileInfo = new FileInfo(xEngineConfig.DataDirectory + "\\UserLocations");

            sb.AppendLine(" DELETE FROM ");
            sb.AppendLine(" \"{0}\"", xUserLocationsFileInfo.FullName);
            sb.AppendLine(" where id = {0} ", userLocationId);
            return Utils.RunPribeTiaSqlbool(sb.ToString());
        }

        /// <summary>
        /// Inserts an active user with the given name, password and role; the caller trims the text
        /// first.
        /// </summary>
        protected bool SaveNewUserToAds(string userName, string userPassword, int roleId)
        {

            EngineConfiguration xEngineConfig = null;
            using (EngineControlServiceClient xClient = EngineControlServiceClient.Create())
            {
                xEngineConfig = xClient.GetConfiguration();
            }

            StringBuilder sb = new StringBuilder(1024);
            FileInfo xUsersFileInfo = new FileInfo(xEngineConfig.DataDirectory + "\\Users");

            sb.AppendLine(" INSERT INTO ");
            sb.AppendLine(" \"{0}\"", xUsersFileInfo.FullName);
            sb.AppendLine(" (UserName, UserPassword, RoleID, IsActive) ");
            // Text values have single quotes doubled, so it's becomes it''s; roleId is an int and
            // goes in unquoted.
            sb.AppendLine(" VALUES ('{0}', '{1}', {2} , 1)", EscapeSqlLiteral(userName), EscapeSqlLiteral(userPassword), roleId);
            return Utils.RunPribeTiaSqlbool(sb.ToString());
        }

        /// <summary>
        /// Shows a danger message through the site master; under any other master nothing is shown.
        /// </summary>
        protected void SetFailMessage(string t, string m)
        {
            PribeTia.Admin.Masters.SiteMaster z = this.Master as PribeTia.Admin.Masters.SiteMaster;
            if (z != null)
                z.SetDangerMessage(t, m);
        }

        /// <summary>
        /// Same as SetFailMessage, but shows a success message.
        /// </summary>
        protected void SetSuccessMessage(string t, string m)
        {
            PribeTia.Admin.Masters.SiteMaster z = this.Master as PribeTia.Admin.Masters.SiteMaster;
            if (z != null)
                z.SetSuccessMessage(t, m);
        }

        /// <summary>
        /// Applies the location grid's checkbox changes for the user in the edit panel. Returns
        /// false on the first failed save or on any exception.
        /// </summary>
        protected bool UpdateLocations()
        {

            try
            {
                // A non-numeric id throws and is caught below, giving false; an id of 0 or less
                // skips every row and gives true.
                editingUserId = Convert.ToInt32(spnUId.InnerText.Trim());

                if (editingUserId > 0)
                {

                    foreach (GridViewRow r in uxLayoutUserLocations.Rows)
                    {
                        // Key values are read by position: 0 is the location id, 2 the originally
                        // bound enabled flag, 3 the UserLocations row id. Convert.ToInt32 turns a
                        // null value into 0.
                        DataKey key = uxLayoutUserLocations.DataKeys[r.RowIndex];
                        int locationId = Convert.ToInt32(key?.Values?[0]);
                        int userLocationId = Convert.ToInt32(key?.Values?[3]);
                        string orgCheckedValue = key?.Values?[2].ToString();
                        CheckBox uxEnableLocation = (CheckBox)r.FindControl("uxUserEnabled");
                        bool newCheckedvalue = uxEnableLocation.Checked;

                        // Only changed rows are written. For example, bound False and now checked
                        // inserts a grant; bound True and now unchecked deletes the row with
                        // userLocationId.
                        if (newCheckedvalue != Convert.ToBoolean(orgCheckedValue))
                        {
                            bool saved = newCheckedvalue ?
                                    AddUserLocationPermissions(locationId, editingUserId) : //addnew
                                    RemoveUserLocationPermissions(userLocationId); // remove
                            // Returning here leaves earlier rows already written, so only part of
                            // the changes may be saved.
                            if (!saved)
                                return false;

                        }


                    }

                }

            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Swaps the list for the new-user panel and binds roles with the placeholder first.
        /// </summary>
        protected void uxCommandAddUser_Click(object sender, EventArgs e)
        {
            this.pnlAllUsers.Visible = false;
            this.pnlNewUser.Visible = true;
            this.BindRoleDropDown(0, uxFieldNewRoleIdDropDown);
        }

        /// <summary>
        /// Location changes are saved before the user data. On failure, the message is shown
        /// without a redirect.
        /// </summary>
        protected void uxCommandSaveLocationChanges_Click(object sender, EventArgs e)
        {
            try
            {
                bool updateLoc = this.UpdateLocations();
                this.UpdateUserData();
                if (!updateLoc)
                {
                    this.SetFailMessage("Locations", "The location changes were not saved.");
                    return;
                }
                // Redirecting loads the list page fresh, so the user grid is bound again on its
                // first load.
                Response.Redirect("Users.aspx");
            }
            catch { }
        }

        protected void uxCommandSaveNewUser_Click(object sender, EventArgs e)
        {
            int roleId;
            // The placeholder text, or an empty selection, fails the parse.
            if (!int.TryParse(uxFieldNewRoleIdDropDown.SelectedValue.Trim(), out roleId))
            {
                this.SetFailMessage("Role", "Select a role for the new user.");
                return;
            }
            this.SaveNewUserToAds(uxFieldUserName.Text.Trim(), uxFieldUserPassword.Text.Trim(), roleId);
            // The redirect runs whatever SaveNewUserToAds returned.
            Response.Redirect("Users.aspx");
        }

        protected void uxLayoutUserLocations_RowEditing(object sender, GridViewEditEventArgs e)
        {

        }

        protected void uxLayoutUserLocations_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {

        }

        protected void uxLayoutUsers_ItemDataBound(object source, DataGridItemEventArgs e)
        {

        }


        /// <summary>
        /// Only the Edit command is handled; it reads the row's user id from the grid's data keys.
        /// </summary>
        protected void uxLayoutUsers_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            string commandName = e.CommandName;
            switch (commandName)
            {
                case "Edit":
                    int userId =
                        Convert.ToInt32(uxLayoutUsers.DataKeys[e.Item.ItemIndex]);
                    this.BindUserData(userId);
                    break;

            }
        }

        /// <summary>
        /// Binding only on the first request lets postbacks keep grid rows and data keys from view
        /// state, which UpdateLocations reads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.BindControls();

            }
        }

        /// <summary>
        /// Drops every column after the first two by removing index 2 until two remain; with five
        /// columns it removes three times.
        /// </summary>
        private static DataTable RemoveColumns(DataTable dt)
        {
            int i = 2;

            while (dt.Columns.Count > i)
            {
                dt.Columns.RemoveAt(i);
            }
            return dt;
        }


        private bool UpdateUserData()
        {
            return false;
        }

        /// <summary>
        /// Builds one entry per location and copies its details. The enabled flag and row id come
        /// from the user's matching entry, or are false and null when the user has none.
        /// </summary>
        private static List<UserLocation> MergeUsersLocations(List<Location> locations, List<UserLocation> userlocations)
        {
            List<UserLocation> fullData = new List<UserLocation>();



            foreach (Location l in locations)
            {
                UserLocation combined = new UserLocation();
                combined.MyId = l.MyId;
                // SingleOrDefault throws if two locations share this MyId.
                combined.LocationData = locations.SingleOrDefault(x => x.MyId == combined.MyId);
                combined.Id = l.Id;
                combined.ClientIdentity = l.ClientIdentity;
                combined.LocationName = l.LocationName;
                combined.SellazaLocationId = l.SellazaLocationId;
                combined.SellazaLocationName = l.SellazaLocationName;
                combined.EnableOrderProcessing = l.EnableOrderProcessing;

                // Also throws if the user has two rows for the same location.
                var match = userlocations.Where(u => u.MyId == combined.MyId).SingleOrDefault();
                combined.UserEnabled = (match != null) ? match.UserEnabled : false;
                combined.UserLocationId = (match != null) ? match.UserLocationId : null;

                fullData.Add(combined);

            }
            return fullData;

        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a SQL string literal; null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }



        #endregion Methods 
    }
}
