namespace Obedar
{
    public partial class Meals
    {
        protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference1;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::Obedar.Controls.ResultDialog ResultDialog;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.ListView MealsListView;
    }
}
