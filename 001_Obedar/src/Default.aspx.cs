/*
 * Landing page that shows a login form or role-specific content. During init, a logged-in user
 * hides the login placeholder and gets either the administrator or the user placeholder. The login
 * control authenticates through MembershipManager.Login.
 */
using Obedar.Membership;
using System;
using System.Web.UI.WebControls;

namespace Obedar
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // When nobody is logged in, all placeholders keep their markup visibility.
            if (IsLoggedUserLoggedIn())
            {
                NotLoggedInPlaceHolder.Visible = false;

                Boolean administratorLogIn = IsAdministratorLoggedIn();

                AdministratorPlaceHolder.Visible = administratorLogIn;
                UserPlaceHolder.Visible = !administratorLogIn;
            }

            base.OnInit(e);
        }

        protected void Login1_Authenticate(object sender, AuthenticateEventArgs e)
        {
            Login login = sender as Login;

            e.Authenticated = MembershipManager.Login(login.UserName, login.Password, login.RememberMeSet);
        }

        private Boolean IsLoggedUserLoggedIn()
        {
            return (MembershipManager.GetLoggedUserName(Page) != null);
        }

        /// <summary>
        /// Only a logged-in name is checked, against the role named by
        /// UserRoles.Administrator.ToString().
        /// </summary>
        private Boolean IsAdministratorLoggedIn()
        {
            String user = MembershipManager.GetLoggedUserName(Page);

            if (user != null)
            {
                ObedarRoleProvider provider = new ObedarRoleProvider();

                return provider.IsUserInRole(user, UserRoles.Administrator.ToString());
            }

            return false;
        }
    }
}
