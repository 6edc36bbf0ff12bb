namespace Obedar
{
    public partial class Menus
    {
        protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference1;

        protected global::Obedar.Controls.ResultDialog ResultDialog;

        protected global::System.Web.UI.WebControls.Calendar Calendar1;

        protected global::Obedar.Controls.MenuItemsControl MenuItems1;

        protected global::Obedar.Controls.MealsCompact MealsCompact1;
    }
}
