/*
 * Handles sign-in and sign-out on top of ASP.NET forms authentication: password login through the
 * configured membership provider, reading the user name back from the forms cookie, and badge
 * login by RFID tag. The RFID lookup uses the database context from ManagerBase. The static
 * members use only the request cookies and FormsAuthentication.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Obedar.Managers;
using Obedar.Model;



namespace Obedar.Membership
{
    public class MembershipManager : ManagerBase
    {
        
        public static bool Login(string userName, string password, bool persistentCookie)
        {
            if (System.Web.Security.Membership.ValidateUser(userName, password))
            {
                // The cookie survives browser restarts only when persistentCookie is true.
                FormsAuthentication.SetAuthCookie(userName, persistentCookie);
                return true;
            }
            return false;
        }

        public static string GetLoggedUserName(Page page)
        {
            HttpCookie authCookie = page.Request.Cookies[FormsAuthentication.FormsCookieName];
            FormsAuthenticationTicket authTicket;
            string userName;

            
            if (authCookie != null)
            {
                // A cookie that fails to decrypt or yields no ticket makes the method return null,
                // as if no one were logged in.
                try
                {
                    authTicket = FormsAuthentication.Decrypt(authCookie.Value);
                    userName = authTicket.Name;
                }
                catch (Exception)
                {
                    userName = null;
                }
            }
            else
            {
                return null;
            }
            
            
            return userName;
        }


        public User GetUserByRFIDTag(string tag)
        {
            // Returns the first user with exactly this tag, or null.
            return DatabaseContext.Users.FirstOrDefault(u => u.RFIDTag == tag);
        }

        public User GetUserByRFIDTag(string tag, bool setAuthCookie)
        {
            User user = GetUserByRFIDTag(tag);
            // The check receives the looked-up user, which may be null, together with the tag; a
            // failed check discards the user.
            if (ObedarMembershipProvider.ValidateByRFID(user, tag))
            {
                if (user != null)
                {

                    if (setAuthCookie)
                    {
                        // A successful badge login always gets a persistent cookie.
                        FormsAuthentication.SetAuthCookie(user.UserName, true);
                    }
                }
            }
            else
            {
                user = null;
            }
            if (user == null)
            {
                // With setAuthCookie set, an unknown or rejected tag also signs out whoever was
                // logged in.
                if (setAuthCookie)
                {
                    Logout();    
                }
                
            }
            return user;
       
        }


        public static void Logout()
        {
            FormsAuthentication.SignOut();
        }


    }
}
