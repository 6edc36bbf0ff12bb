namespace Obedar
{
    public partial class Chef
    {
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::Obedar.Controls.StatisticsControl StatisticsControl;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.TextBox InputReader;

        protected global::System.Web.UI.WebControls.Label LoginProblemInfoLabel;

        protected global::System.Web.UI.WebControls.PlaceHolder LoggedInPlaceHolder;

        protected global::System.Web.UI.WebControls.Label NameLabel;

        protected global::System.Web.UI.WebControls.LinkButton LogoutUser;

        protected global::System.Web.UI.WebControls.PlaceHolder NotLoggedInPlaceHolder;

        protected global::System.Web.UI.WebControls.Label NotLoggedInLabel;

        protected global::Obedar.Controls.OrdersControl OrdersControl;
    }
}
