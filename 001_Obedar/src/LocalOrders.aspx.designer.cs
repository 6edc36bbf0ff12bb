namespace Obedar
{
	public partial class LocalOrders
	{
		protected global::Microsoft.AspNet.Web.Optimization.WebForms.BundleReference BundleReference1;

		protected global::System.Web.UI.UpdateProgress UpdateProgress1;

		protected global::System.Web.UI.WebControls.Label Label1;

		protected global::System.Web.UI.WebControls.TextBox InputReader;

		protected global::System.Web.UI.WebControls.Label LoginProblemInfoLabel;

		protected global::System.Web.UI.WebControls.PlaceHolder LoggedInPlaceHolder;

		protected global::System.Web.UI.WebControls.Label NameLabel;

		protected global::System.Web.UI.WebControls.LinkButton LogoutUser;

		protected global::System.Web.UI.WebControls.PlaceHolder NotLoggedInPlaceHolder;

		protected global::System.Web.UI.WebControls.Label NotLoggedInLabel;

		protected global::System.Web.UI.WebControls.Calendar Calendar1;

		protected global::Obedar.Controls.OrdersControl OrdersControl;

		protected global::Obedar.Controls.MenuItemsControl MenuItemsControl;
	}
}
