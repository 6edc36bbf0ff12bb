/*
 * Maps ASP.NET roles onto the UserRoles enum, with each user holding at most one role, stored as
 * an integer in User.Role. Role names are matched case-insensitively against the enum member
 * names. Creating, deleting or removing roles, and listing or searching role members, are refused
 * with exceptions. Assigning a role overwrites the user's current one, and lookups read
 * ObedarContext directly.
 */
using Obedar.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;

namespace Obedar.Membership
{
    public class ObedarRoleProvider : RoleProvider
    {
        private string _applicationName;

        /// <summary>
        /// Only applicationname is read from configuration, matched case-insensitively; other keys
        /// are ignored.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Verify that config isn't null
            if (config == null)
                throw new ArgumentNullException("config");

            // Assign the provider a default name if it doesn't have one
            if (String.IsNullOrEmpty(name))
                name = "ObedarRoleProvider";

            // Remove the description line from config if it's null or empty.
            if (String.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", "Obedar Role Provider");
            }

            // Call the base class's Initialize method
            base.Initialize(name, config);

            _applicationName = "Obedar";
            
            // Retrieve parameter values from the configuration
            foreach(String parameter in config.Keys)
            {
                switch(parameter.ToLower())
                {
                    case "applicationname":
                        _applicationName = config[parameter];
                        break;
                }
            }
        }

        public override string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public override void CreateRole(string roleName)
        {
            throw new NotSupportedException("Systém nepodporuje manipulovať s používateľskými rolami.");
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotSupportedException("Systém nepodporuje manipulovať s používateľskými rolami.");
        }

        /// <summary>
        /// Accepts any casing of a UserRoles member name; a null name yields false.
        /// </summary>
        public override bool RoleExists(string roleName)
        {
            if (roleName == null) 
                return false;

            UserRoles r;
            return Enum.TryParse(roleName, true, out r);
        }

        /// <summary>
        /// Only roleNames[0] is applied, and it replaces each listed user's current role. Every
        /// username must exist and the role name must parse. Otherwise an exception stops the loop
        /// before SaveChanges, and no user is changed.
        /// </summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            using (var context = new ObedarContext())
            {
                User user = null;
                foreach(string username in usernames)
                {
                    user = context.Users.FirstOrDefault(u => u.UserName == username);
                    ChangeRole(user, roleNames[0]);
                }

                context.SaveChanges();
            }
        }

        private void ChangeRole(User user, string roleName)
        {
            // Enum.Parse with ignoreCase true turns the name into the enum value, which is stored
            // as an int. An unknown name throws ArgumentException.
            user.Role = (int)Enum.Parse(typeof(UserRoles), roleName, true);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotSupportedException("Každý používateľ môže vystupovať v systéme len v jednej používateľskej roli.");
        }

        /// <summary>
        /// The enum member names form the full set of roles.
        /// </summary>
        public override string[] GetAllRoles()
        {
            return Enum.GetNames(typeof(UserRoles));
        }

        /// <summary>
        /// Returns a one-element array: the user's role name, or an empty string when the user is
        /// unknown or has no role. The stored int is turned into a string and parsed back into the
        /// enum, so an int equal to UserRoles.Customer yields "Customer".
        /// </summary>
        public override string[] GetRolesForUser(string username)
        {
            using(var context = new ObedarContext())
            {
                var user = context.Users.FirstOrDefault(u => u.UserName == username);

                string role = user != null && user.Role.HasValue ? Enum.Parse(typeof(UserRoles), user.Role.Value.ToString()).ToString() : string.Empty;
                return new string[] { role };
            }
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new NotSupportedException();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            bool isInRole = false;

            using (var context = new ObedarContext())
            {
                var user = context.Users.FirstOrDefault(u => u.UserName == username);

                // An unknown roleName throws before any comparison. An unknown user, or one
                // without a role, gives null, which never equals a role, so the result is false.
                UserRoles role = (UserRoles)Enum.Parse(typeof(UserRoles), roleName, true);
                UserRoles? userRole = user != null ? (UserRoles?)user.Role : null;

                isInRole = (userRole == role);
            }

            return isInRole;
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException();
        }
    }
}
