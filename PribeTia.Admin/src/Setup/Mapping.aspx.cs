/*
 * Setup page for editing column mappings per mapper module: a dropdown picks the module, a grid
 * lists that mapper's columns, and an edited row is saved through Mapper. The dropdown index
 * selects the MapperModule, so its items must stay in enum order. During the postback, a changed
 * text box stores its trimmed value in ViewState, keyed by the row's property name. OnUpdate then
 * prefers that stored value over the box's text before saving and leaving edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PribeTia.ControlService;
using PribeTia.Models;

namespace PribeTia.Admin.Setup
{
    public partial class Mapping : System.Web.UI.Page
    {
        #region Methods
        private void SetGridView()
        {
            // Enum.GetValues and Enum.GetNames return the same order, so the index of an item
            // added in Page_Load maps back to the same module.
            var modType = (MapperModule)Enum.GetValues(typeof(MapperModule)).GetValue(uxFieldModule.SelectedIndex);
            var currentMapper = Mapper.GetMapperByMod(modType);

            uxLayoutGridvewMappingPairs.DataSource = currentMapper.Columns;
            uxLayoutGridvewMappingPairs.DataBind();

            // The labels show the chosen mapper's collection name and key.
            uxLabelModuleADSTableName.Text = currentMapper.CollectionName;
            uxLabelModuleADSTablePrimaryKey.Text = currentMapper.CollectionKey;
        }
        private void ViewStateSet(string name, string value)
        {
            this.ViewState[name] = value;
        }
        private string ViewStateGet(string name)
        {
            return this.ViewState[name] as string;
        }
        protected void SaveData(string sysaRioProperty, string adsColumn)
        {
            // Loads the stored mapper afresh, changes one property's column and saves the whole
            // result.
            var modType = (MapperModule)Enum.GetValues(typeof(MapperModule)).GetValue(uxFieldModule.SelectedIndex);
            var currentMapper = Mapper.GetMapperByMod(modType);
            var updatedMapper = Mapper.UpdateMapper(currentMapper, sysaRioProperty, adsColumn);

            Mapper.SaveMappings(updatedMapper);
        }
        #endregion
        #region Events
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                //Fill Module combo with module names
                foreach (string val in Enum.GetNames(typeof(MapperModule)))
                {
                    // Each item's value is its position, matching the enum index SetGridView uses.
                    ListItem item = new ListItem(val, uxFieldModule.Items.Count.ToString());
                    uxFieldModule.Items.Add(item);
                }

                // Binds the first module's columns on the first load.
                SetGridView();

                EngineConfiguration configuration = null;
                using (EngineControlServiceClient client = EngineControlServiceClient.Create())
                {
                    configuration = client.GetConfiguration();
                }
            }
        }

        protected void OnRowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex and rebinding renders that row with its editable text box.
            uxLayoutGridvewMappingPairs.EditIndex = e.NewEditIndex;
            SetGridView();
        }

        protected void OnUpdate(object sender, EventArgs e)
        {
            int rowindex = uxLayoutGridvewMappingPairs.EditIndex;
            // The first cell's text is the property name, the same key the TextChanged handler
            // stores under.
            string sysaRioProperty = uxLayoutGridvewMappingPairs.Rows[rowindex].Cells[0].Text;

            // Without a change to the text there is no TextChanged value, so the box's text is kept.
            string adsColumn = ViewStateGet(sysaRioProperty) ?? ((TextBox)uxLayoutGridvewMappingPairs.Rows[rowindex].FindControl("uxFieldMappedValue")).Text.Trim();

            SaveData(sysaRioProperty, adsColumn);

            // Setting -1 leaves edit mode; the property's ViewState entry is kept after saving.
            uxLayoutGridvewMappingPairs.EditIndex = -1;
            SetGridView();
        }

        protected void OnCancel(object sender, EventArgs e)
        {
            // Leaves edit mode and rebinds without saving anything.
            uxLayoutGridvewMappingPairs.EditIndex = -1;
            SetGridView();
        }

        protected void uxFieldModule_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds the grid for the newly selected module.
            SetGridView();
        }

        protected void uxFieldMappedValue_OnTextChanged(object sender, EventArgs e)
        {
            // ASP.NET raises change events before the button's postback event, so this value is
            // stored before OnUpdate reads it.
            int rowindex = uxLayoutGridvewMappingPairs.EditIndex;
            GridViewRow row = uxLayoutGridvewMappingPairs.Rows[rowindex];
            string sysaRioProperty = row.Cells[0].Text;

            var lsTextBox = (TextBox)row.FindControl("uxFieldMappedValue");
            string adsColumn = lsTextBox.Text.Trim();
            ViewStateSet(sysaRioProperty, adsColumn);
        }
        #endregion Events
    }
}
