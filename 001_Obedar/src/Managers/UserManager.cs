/*
 * Reads and maintains employee accounts in the context's Users set: lookups by id or user name,
 * creation with a user-name check, soft deletion and restoring through the IsApproved flag, and
 * generation of a free user name from a surname. None of these methods calls SaveChanges, so
 * changes made by Create, Delete and Restore are stored only when the caller saves the shared
 * context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using Obedar.Managers.Interfaces;
using Obedar.Model;

namespace Obedar.Managers
{
    public class UserManager : ManagerBase, IUserManager
    {
        /// <summary>
        /// The parameterless constructor passes null to the base constructor.
        /// </summary>
        public UserManager() : this(null){}
        public UserManager(ObedarContext db) : base(db){}



        #region IUserManager Members



        /// <summary>
        /// Materializes every user into a list, whereas GetUsers returns the set itself for further
        /// querying.
        /// </summary>
        public IEnumerable<User> List()
        {
            return DatabaseContext.Users.ToList();

        }

        public DbSet<User> GetUsers()
        {
            return DatabaseContext.Users;
        }

        public User Get(int id)
        {
            return DatabaseContext.Users.FirstOrDefault(u => u.UserId == id);
        }
        /// <summary>
        /// Joins title, name and surname with single spaces. A missing user gives an empty string,
        /// and a null part still leaves its separating spaces in place.
        /// </summary>
        public string GetNames(int id)
        {
            var u = Get(id);

            if (u == null)
            {
                return string.Empty;
            }
            return u.Title + " " + u.Name + " " + u.Surname;
        }

        public User Get(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("User name can't be empty.");
            }
            // Both sides are lowercased, so the name "Novak" finds a stored "novak".
            return DatabaseContext.Users.FirstOrDefault(u => u.UserName.ToLower() == userName.ToLower());
        }

        public void Create(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Compares the exact UserName against the stored users and throws when one matches.
            if (DatabaseContext.Users.FirstOrDefault(d => d.UserName == user.UserName) != null)
            {
                throw new InvalidOperationException("Zamestnanec s rovnakým prihlasovacím menom už existuje");
            }
            DatabaseContext.Users.Add(user);
        }

        public bool Delete(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Deletion only clears IsApproved. Returning false tells the caller the user was
            // already inactive, so there is nothing to save.
            if (!user.IsApproved)
            {
                return false;
            }
            user.IsApproved = false;
            return true;
        }

        public bool Restore(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Mirrors Delete: returns false when the user is already approved.
            if (user.IsApproved)
            {
                return false;
            }
            user.IsApproved = true;
            return true;
        }

        public string GenerateEmployeeUserName(string surname)
        {
            // The surname is lowercased first, so every generated name is lowercase.
            surname = surname.ToLower();
            if (!DatabaseContext.Users.Any(u => u.UserName == surname))
            {
                return surname;
            }
            else
            {
                // Numeric suffixes are tried in order: with "novak" and "novak1" taken, "novak2"
                // is returned. Each attempt is a separate query.
                for (int i = 1; i < 10000; i++)
                {
                    string tmpUserName = surname + i.ToString();
                    if (!DatabaseContext.Users.Any(u => u.UserName == tmpUserName))
                    {
                        return tmpUserName;
                    }
                }
                // Reached only when suffixes 1 through 9999 are all taken.
                throw new IndexOutOfRangeException("Nie je možné registrovať viac ako 10000 zamestnancov s rovnakým priezviskom :-). Použite príponu");
            }
        }
        #endregion
    }
}
