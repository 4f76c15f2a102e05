namespace PribeTia.Admin.Setup
{
	public partial class Doctors
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		protected global::System.Web.UI.WebControls.GridView uxLayoutDoctors;
	}
}
