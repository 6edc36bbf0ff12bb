namespace Obedar
{
    public partial class MealDetails
    {
        protected global::System.Web.UI.WebControls.FormView fvDataBinding;

        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
