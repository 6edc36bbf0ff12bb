namespace Obedar
{
	public partial class History
	{
		protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference1;

		protected global::Obedar.Controls.StatisticsControl StatisticsControl;
	}
}
