namespace Obedar.Controls
{
    public partial class MealsCompact
    {
        protected global::System.Web.UI.WebControls.ObjectDataSource MealsObjectDataSource;

        protected global::System.Web.UI.WebControls.TextBox SearchTextBox;

        protected global::System.Web.UI.WebControls.Button SearchButton;

        protected global::System.Web.UI.WebControls.ListView MealsListView;
    }
}
