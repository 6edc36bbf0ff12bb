namespace Obedar
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.PlaceHolder NotLoggedInPlaceHolder;

        protected global::System.Web.UI.WebControls.PlaceHolder AdministratorPlaceHolder;

        protected global::System.Web.UI.WebControls.PlaceHolder UserPlaceHolder;
    }
}
