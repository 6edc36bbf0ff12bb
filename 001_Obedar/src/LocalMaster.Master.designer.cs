namespace Obedar
{
	public partial class LocalMaster
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

		protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;

		protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference1;

		protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference2;

		protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

		protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

		protected global::System.Web.UI.ScriptManager ScriptManager1;

		protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;

		protected global::System.Web.UI.WebControls.ContentPlaceHolder FeaturedContent;

		protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
	}
}
