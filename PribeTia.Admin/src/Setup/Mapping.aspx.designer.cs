namespace PribeTia.Admin.Setup
{
    public partial class Mapping
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList uxFieldModule;

        protected global::System.Web.UI.WebControls.Label uxLabelModuleADSTableName;

        protected global::System.Web.UI.WebControls.Label uxLabelModuleADSTablePrimaryKey;

        protected global::System.Web.UI.WebControls.GridView uxLayoutGridvewMappingPairs;
    }
}
