namespace Obedar.Controls
{
    public partial class OrdersControl
    {
        protected global::Obedar.Controls.ResultDialog ResultDialog;

        protected global::System.Web.UI.WebControls.ObjectDataSource OrdersObjectDataSource;

        protected global::System.Web.UI.WebControls.ListView OrdersListView;
    }
}
