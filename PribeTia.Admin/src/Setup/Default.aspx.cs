/*
 * An admin setup page that reads the engine's configuration from its control service, shows it in
 * form fields, and writes edits back. On first load the page asks the service for the current
 * configuration. It then decides whether to offer table creation or the order-processing controls,
 * based on whether the data directory exists. The Start/Stop and Pause/Unpause buttons each read
 * the current flag, send its opposite, and rebind the page. Saving copies every field into the
 * fetched configuration, sends it back, and restarts the admin host when the port or remote-access
 * setting changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Text.RegularExpressions;

using Advantage.Data.Provider;

using PribeTia.ControlService;
using PribeTia.Data.Sybase;
using PribeTia.Properties;

using DBNull = TelmeNix.DBNull;

namespace PribeTia.Admin.Setup
{
  public partial class Default : System.Web.UI.Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      // Binding only on the first request keeps postbacks from overwriting what the user has typed
      // before the click handlers read the fields.
      if (!IsPostBack)
        BindControls();
    }


    private void BindControls()
    {
      BindConfiguration();
    }

    private void BindConfiguration()
    {
      EngineConfiguration configuration = null;

      EngineControlServiceClient client = null;

      // Any failure while fetching is swallowed and leaves configuration null, so the page renders
      // with its fields unbound rather than throwing.
      try
      {
        client = EngineControlServiceClient.Create();
        configuration = client.GetConfiguration();
      }
      catch
      {
        // Abort is called before Close on a failed channel, and the finally block still calls
        // Close afterwards.
        if (client != null)
          client.Abort();
      }
      finally
      {
        if (client != null)
          client.Close();
      }

      if (configuration != null)
      {
        // A missing data directory is taken to mean tables were never created. In that case only
        // the create button shows, and the service panel is hidden.
        uxCommandCreateTables.Visible = !(new DirectoryInfo(configuration.DataDirectory).Exists);

        uxLayoutServiceEnabled.Visible = !uxCommandCreateTables.Visible;

        if (uxLabelServiceEnabled.Visible)
        {
          if (configuration.EnableOrderProcessing)
          {
            uxLabelServiceEnabled.Text = "started";
            uxLabelServiceEnabled.ForeColor = System.Drawing.Color.LimeGreen;

            uxCommandToggleServiceEnabled.Text = "Stop";

            uxCommandPauseService.Visible = true;

            // Pause only matters while processing is enabled, which is why the pause button is
            // hidden in the stopped branch below.
            if (configuration.PauseOrderProcessing)
            {
              uxCommandPauseService.Text = "Unpause";
              uxLabelServiceStateDetail.Text = "Order processing is enabled, but pickup has been paused.<br />All orders created when the service is <strong>un</strong>paused will be processed normally.";
            }
            else
            {
              uxCommandPauseService.Text = "Pause";
              uxLabelServiceStateDetail.Text = "Orders are currently being processed as they are created.";
            }
          }
          else
          {
            uxLabelServiceEnabled.Text = "stopped";
            uxLabelServiceEnabled.ForeColor = System.Drawing.Color.OrangeRed;

            uxCommandToggleServiceEnabled.Text = "Start";

            uxCommandPauseService.Visible = false;

            uxLabelServiceStateDetail.Text = "Order processing has been disabled.<br />When order processing is started, orders for all <strong>Enabled</strong> locations that have not been processed will be marked as <strong>HistoricRecord</strong> to prevent duplication.";
          }
        }

        uxFieldAdminPortNumber.Text = configuration.AdminPortNumber.ToString();

        uxFieldApiEndpointBaseAddress.Text = configuration.ApiEndpointBaseAddress;
        // The key is shown lowercased, which matches the lowercasing applied before parsing on
        // save.
        uxFieldApiKey.Text = configuration.ApiKey.ToString().ToLower();
        uxFieldApiSubInstance.Text = configuration.ApiSubInstance;
        uxFieldAdsBaseURL.Text = configuration.AdsBaseApiUrl;
        uxFieldAdsDbUserName.Text = configuration.AdsDbUserName;
        uxFieldAdsDbPassword.Text = configuration.AdsDbPassword;
        // A null or blank stored version shows the requested version. On save, that same value is
        // turned back into null, so the default round-trips as null.
        uxFieldApiVersion.Text = string.IsNullOrWhiteSpace(configuration.ApiVersion) ? ApiConnector.RequestedApiVersion.ToString() : configuration.ApiVersion;

        uxFieldDsnName.Text = configuration.TorrivelDsnName;

        System.Web.UI.WebControls.ListItem item = uxFieldLogExceptions.Items.FindByValue(configuration.LogExceptions.ToString());
        if (item != null)
        {
          // Clearing the selection first means only the matched item stays selected. If no item
          // matches the stored value, the list keeps its existing selection.
          uxFieldLogExceptions.SelectedIndex = -1;
          item.Selected = true;
        }

        item = uxFieldAllowNonLocalAdminRequests.Items.FindByValue(configuration.AllowNonLocalAdminRequests.ToString());
        if (item != null)
        {
          uxFieldAllowNonLocalAdminRequests.SelectedIndex = -1;
          item.Selected = true;
        }
        item = uxFieldAdminAuthentication.Items.FindByValue(configuration.AdminAuthentication.ToString());
        if (item != null)
        {
          uxFieldAdminAuthentication.SelectedIndex = -1;
          item.Selected = true;
        }
        item = uxFieldUseAds.Items.FindByValue(configuration.UseAdsApi.ToString());
        if (item != null)
        {
          uxFieldUseAds.SelectedIndex = -1;
          item.Selected = true;
        }

      }
    }


    protected void uxCommandCreateTables_Click(object sender, EventArgs e)
    {
      EngineConfiguration configuration = null;

      // Unlike the bind path, failures here are not caught. A failed fetch throws, and no tables
      // are touched.
      using (EngineControlServiceClient client = EngineControlServiceClient.Create())
        configuration = client.GetConfiguration();

      using (Connector connector = new Connector(DbConfiguration.PribeTiaConnectionString))
      {
        DirectoryInfo directory = new DirectoryInfo(configuration.DataDirectory);

        // A new directory starts empty, so nothing needs dropping. Refresh updates the cached
        // Exists state of the DirectoryInfo after Create.
        if (!directory.Exists)
        {
          directory.Create();
          directory.Refresh();
        }
        else
        {
          // An existing directory is cleared by dropping every table the stored procedure lists,
          // so the create scripts below start from an empty set.
          DataTable dataTable = connector.GetDataTable("execute procedure sp_GetTables(null, null, null, 'TABLE')");

          foreach (DataRow row in dataTable.Rows)
          {
            // The table file extension is stripped to get the table name, e.g. "Users.adt" becomes
            // "Users". Rows whose trimmed name ends up empty are skipped.
            string tableName = Regex.Replace(DBNull.ToString(row["TABLE_NAME"]).Trim(), @"\.adt$", string.Empty);

            if (!string.IsNullOrEmpty(tableName))
            {
              connector.ExecuteNonQuery(string.Format("drop table {0}", tableName));
            }
          }
        }

        // Each table is created from its create script in PribeTiaDataTables; the dictionary key
        // serves only as a label and is not used when building the command.
        foreach (KeyValuePair<string, string> tableSpec in PribeTiaDataTables)
        {
          AdsCommand command = new AdsCommand(tableSpec.Value);
          connector.ExecuteNonQuery(command);
        }
      }

      // Hidden directly rather than by rebinding, because the handler has just created the
      // directory that decides visibility.
      uxCommandCreateTables.Visible = false;
    }

    protected void uxCommandToggleServiceEnabled_Click(object sender, EventArgs e)
    {
      EngineConfiguration configuration = null;

      using (EngineControlServiceClient client = EngineControlServiceClient.Create())
      {
        configuration = client.GetConfiguration();
        // The new state is the negation of the state read just before, so each click flips the
        // flag. Rebinding afterwards updates labels and buttons to match.
        client.EnableOrderProcessing(!configuration.EnableOrderProcessing);
      }

      BindControls();
    }

    protected void uxCommandPauseService_Click(object sender, EventArgs e)
    {
      EngineConfiguration configuration = null;

      using (EngineControlServiceClient client = EngineControlServiceClient.Create())
      {
        configuration = client.GetConfiguration();
        // Works the same way as the toggle handler, but for the pause flag.
        client.PauseOrderProcessing(!configuration.PauseOrderProcessing);
      }

      BindControls();
    }

    protected void uxCommandUpdateConfiguration_Click(object sender, EventArgs e)
    {
      EngineConfiguration configuration = null;

      // Every edit is applied onto a freshly fetched configuration, so any property this form does
      // not touch keeps its stored value.
      using (EngineControlServiceClient client = EngineControlServiceClient.Create())
      {
        bool restartAdmin = false;

        configuration = client.GetConfiguration();

        int value = DBNull.ToInt32(uxFieldAdminPortNumber.Text.Trim());
        // The comparison has to run before the assignment below, which overwrites the old port it
        // is compared against.
        restartAdmin = restartAdmin || (value != configuration.AdminPortNumber);
        configuration.AdminPortNumber = value;

        configuration.ApiEndpointBaseAddress = Regex.Replace(uxFieldApiEndpointBaseAddress.Text.Trim(), "(?<!/)$", "/");
        // Blank input is stored as null. Otherwise leading and trailing slashes are trimmed, e.g.
        // "/east/" becomes "east".
        configuration.ApiSubInstance = string.IsNullOrWhiteSpace(uxFieldApiSubInstance.Text.Trim()) ? null : uxFieldApiSubInstance.Text.Trim().Trim(new[] { '/' });

        Guid guidValue = default(Guid);
        // Text that does not parse as a GUID leaves the existing key unchanged, with no message to
        // the user.
        if (Guid.TryParse(uxFieldApiKey.Text.Trim().ToLower(), out guidValue))
          configuration.ApiKey = guidValue;

        string apiVersion = uxFieldApiVersion.Text.Trim();
        // Saves null when the field is blank or equals the requested version, so the stored value
        // stays unset unless a different version is entered.
        configuration.ApiVersion = string.IsNullOrWhiteSpace(apiVersion) || (apiVersion == ApiConnector.RequestedApiVersion.ToString()) ? null : uxFieldApiVersion.Text.Trim();

        configuration.TorrivelDsnName = uxFieldDsnName.Text.Trim();

        bool boolValue = DBNull.ToBoolean(uxFieldLogExceptions.SelectedValue);
        configuration.LogExceptions = boolValue;

        boolValue = DBNull.ToBoolean(uxFieldAllowNonLocalAdminRequests.SelectedValue);
        // A change to remote admin access also triggers an admin restart, alongside a port change.
        restartAdmin = restartAdmin || (boolValue != configuration.AllowNonLocalAdminRequests);
        configuration.AllowNonLocalAdminRequests = boolValue;

        boolValue = DBNull.ToBoolean(uxFieldAdminAuthentication.SelectedValue);
        configuration.AdminAuthentication = boolValue;

        boolValue = DBNull.ToBoolean(uxFieldUseAds.SelectedValue);
        configuration.UseAdsApi = boolValue;

        string stringValue = DBNull.ToString(uxFieldAdsBaseURL.Text);
        configuration.AdsBaseApiUrl = stringValue;

        stringValue = DBNull.ToString(uxFieldAdsDbUserName.Text);
        configuration.AdsDbUserName = stringValue;

        stringValue = DBNull.ToString(uxFieldAdsDbPassword.Text);
        configuration.AdsDbPassword = stringValue;




        // The configuration is saved before any restart, so the restarted admin host starts with
        // the new port and access setting.
        client.SetConfiguration(configuration);

        if (restartAdmin)
          client.RestartAdmin();

        ShowSuccessMessage("Done!", "Changes Saved");

        // Rebinding reloads the fields from the stored configuration, which shows the normalized
        // values such as the trailing slash and lowercased key.
        BindConfiguration();
      }

    }

    protected void ShowSuccessMessage(string t, string m)
    {
      // The message is only shown when the page runs under the site master. With any other master
      // it is silently dropped.
      Masters.SiteMaster master = Master as Masters.SiteMaster;
      if (master != null)
      {
        master.SetSuccessMessage(t, m);
      }
    }



    /// <summary>
    /// Maps each table label to its create script from the resources. Only the scripts are
    /// executed, in the dictionary's enumeration order.
    /// </summary>
    private static readonly Dictionary<string, string> PribeTiaDataTables = new Dictionary<string, string>
    {
      { "LENS_RX_STATE", Resources.LENS_RX_STATE },
      { "LOCATION_STATE", Resources.LOCATION_STATE },
      { "Users", Resources.Users },
      { "UserRoles", Resources.UserRoles },
      { "UserLocations", Resources.UserLocations },
      { "Queries", Resources.Queries},
      { "QueryTypes", Resources.QueryTypes}
    };
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.TextBox uxFieldAdminPortNumber;
    protected System.Web.UI.WebControls.RadioButtonList uxFieldAllowNonLocalAdminRequests;
    protected System.Web.UI.WebControls.TextBox uxFieldApiEndpointBaseAddress;
    protected System.Web.UI.WebControls.TextBox uxFieldApiKey;
    protected System.Web.UI.WebControls.TextBox uxFieldApiSubInstance;
    protected System.Web.UI.WebControls.TextBox uxFieldApiVersion;
    protected System.Web.UI.WebControls.TextBox uxFieldDsnName;
    protected System.Web.UI.WebControls.RadioButtonList uxFieldLogExceptions;
    protected System.Web.UI.WebControls.RadioButtonList uxFieldAdminAuthentication;
    protected System.Web.UI.WebControls.RadioButtonList uxFieldUseAds;
    protected System.Web.UI.WebControls.TextBox uxFieldAdsBaseURL;
    protected System.Web.UI.WebControls.TextBox uxFieldAdsDbUserName;
    protected System.Web.UI.WebControls.TextBox uxFieldAdsDbPassword;
    protected System.Web.UI.WebControls.Button uxCommandUpdateConfiguration;
    protected System.Web.UI.WebControls.Button uxCommandCreateTables;
    protected System.Web.UI.WebControls.Panel uxLayoutServiceEnabled;
    protected System.Web.UI.WebControls.Label uxLabelServiceEnabled;
    protected System.Web.UI.WebControls.Literal uxLabelServiceStateDetail;
    protected System.Web.UI.WebControls.Button uxCommandToggleServiceEnabled;
    protected System.Web.UI.WebControls.Button uxCommandPauseService;
  }
}
