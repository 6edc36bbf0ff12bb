namespace Obedar
{
    public partial class Orders
    {
        protected global::System.Web.UI.WebControls.Calendar Calendar1;

        protected global::Obedar.Controls.MenuItemsControl MenuItemsControl;

        protected global::Obedar.Controls.OrdersControl OrdersControl;
    }
}
