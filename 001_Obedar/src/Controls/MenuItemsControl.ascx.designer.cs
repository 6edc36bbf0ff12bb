namespace Obedar.Controls
{
    public partial class MenuItemsControl
    {
        protected global::Obedar.Controls.ResultDialog ResultDialog;

        protected global::System.Web.UI.WebControls.ObjectDataSource MenuItemsObjectDataSource;

        protected global::System.Web.UI.WebControls.ListView MenuItemsListView;
    }
}
