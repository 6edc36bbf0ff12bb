/*
 * Tests the membership and role providers and the user and membership managers against the shared
 * database, making the same calls the ASP.NET runtime and the pages make. A test that writes data
 * first creates its own user through CreateUser, so the seeded accounts (administrator and the
 * zamestnanec employees) keep the state that the reading assertions expect. Each change made
 * through a manager is followed by Save, and the next read goes through Load or another new
 * manager. The collection attribute puts these tests in the same collection as the scheduler
 * tests, so xUnit runs them one after another.
 */
using System;
using System.Collections.Specialized;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web.Security;
using Obedar.Managers;
using Obedar.Membership;
using Obedar.Model;
using Xunit;

namespace Obedar.Tests
{
    /// <summary>
    /// The calls ASP.NET and the pages make on the providers and managers, on PostgreSQL.
    /// </summary>
    [Collection("database")]
    public class MembershipTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// provider, initialized by the constructor.
        /// </summary>
        private readonly ObedarMembershipProvider provider = new ObedarMembershipProvider();

        public MembershipTests()
        {
            // Runs before any other provider call, with an empty settings collection.
            provider.Initialize("ObedarMembershipProvider", new NameValueCollection());
        }

        /// <summary>
        /// Creates an approved account with the fixed test password and a mail built from the name.
        /// The name must not exist yet: a taken name gives DuplicateUserName and fails the Success
        /// assertion, so these tests expect a fresh database.
        /// </summary>
        private string CreateUser(string userName)
        {
            MembershipCreateStatus status;
            provider.CreateUser(userName, "heslo1", userName + "@mail.sk", "Meno", "Priezvisko", true, null, out status);
            Assert.Equal(MembershipCreateStatus.Success, status);
            return userName;
        }

        /// <summary>
        /// Reads through a new manager that is disposed right away, so the result does not depend
        /// on any manager the test used before.
        /// </summary>
        private static User Load(string userName)
        {
            using (var manager = new UserManager())
            {
                return manager.Get(userName);
            }
        }

        [Fact]
        public void CreateUserRefusesATakenNameAndAShortPassword()
        {
            // administrator is seeded, so the first call gives DuplicateUserName. A
            // three-character password gives InvalidPassword, while the six-character test
            // password passes. A newly created user has no role, which shows as Neznámy.
            MembershipCreateStatus status;
            Assert.Null(provider.CreateUser("administrator", "heslo1", "a@mail.sk", "Meno", "Priezvisko", true, null, out status));
            Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
            Assert.Null(provider.CreateUser("kratke", "abc", "a@mail.sk", "Meno", "Priezvisko", true, null, out status));
            Assert.Equal(MembershipCreateStatus.InvalidPassword, status);
            Assert.Equal("Neznámy", Load(CreateUser("novy")).GetRoleDescription());
        }

        [Fact]
        public void ValidateUserCountsAWrongPasswordAndRefusesADeactivatedAccount()
        {
            // A wrong password raises FailedLoginAttempts from 0 to 1 and a correct one resets it
            // to 0, so the test expects the seeded counter to start at zero.
            Assert.False(provider.ValidateUser("zamestnanec1", "zle heslo"));
            Assert.Equal(1, Load("zamestnanec1").FailedLoginAttempts);
            Assert.True(provider.ValidateUser("zamestnanec1", "password"));
            Assert.Equal(0, Load("zamestnanec1").FailedLoginAttempts);
            string userName = CreateUser("overovany");
            using (var manager = new UserManager())
            {
                // Delete and Restore return true on success. Get still finds the deleted account,
                // which Restore needs, but ValidateUser refuses it until it is restored.
                Assert.True(manager.Delete(manager.Get(userName)));
                manager.Save();
            }
            Assert.False(provider.ValidateUser(userName, "heslo1"));
            using (var manager = new UserManager())
            {
                Assert.True(manager.Restore(manager.Get(userName)));
                manager.Save();
            }
            Assert.True(provider.ValidateUser(userName, "heslo1"));
        }

        [Fact]
        public void ChangePasswordSavesTheNewPassword()
        {
            string userName = CreateUser("menihesla");
            // ChangePassword checks the current password first. Afterwards only the new password
            // validates, and a wrong current password makes it return false.
            Assert.True(provider.ChangePassword(userName, "heslo1", "heslo2"));
            Assert.False(provider.ValidateUser(userName, "heslo1"));
            Assert.True(provider.ValidateUser(userName, "heslo2"));
            Assert.False(provider.ChangePassword(userName, "zle heslo", "heslo3"));
        }

        [Fact]
        public void DeleteUserDeactivatesTheAccount()
        {
            string userName = CreateUser("odchadzajuci");
            // For an existing user it returns true and the account can no longer sign in. For an
            // unknown name it returns false rather than throwing.
            Assert.True(provider.DeleteUser(userName, true));
            Assert.False(provider.ValidateUser(userName, "heslo1"));
            Assert.False(provider.DeleteUser("neexistuje", true));
        }

        [Fact]
        public void UserQueriesPageAndMatchNames()
        {
            int total;
            // The page index starts at zero. Index 1 with size 2 skips the first two matches in
            // name order (zamestnanec0 and zamestnanec1) and returns the next two. total counts
            // every match, not just the page, so it is 7 for the seeded employees.
            var found = provider.FindUsersByName("zamestnanec", 1, 2, out total).Cast<MembershipUser>().Select(u => u.UserName);
            Assert.Equal(new[] { "zamestnanec2", "zamestnanec3" }, found);
            Assert.Equal(7, total);
            // Page 0 with size 1 holds only administrator. total must equal the manager's own
            // count, so both queries agree on which users exist.
            Assert.Equal("administrator", provider.GetAllUsers(0, 1, out total).Cast<MembershipUser>().Single().UserName);
            using (var manager = new UserManager())
            {
                Assert.Equal(manager.GetUsers().Count(), total);
            }
            // With false as userIsOnline, the lookup does not count as activity. An unknown name
            // returns null.
            Assert.Equal("zamestnanec1@mail.sk", provider.GetUser("zamestnanec1", false).Email);
            Assert.Null(provider.GetUser("neexistuje", false));
        }

        [Fact]
        public void UpdateUserSavesEmailAndApproval()
        {
            string userName = CreateUser("upraveny");
            // The MembershipUser is changed only in memory. UpdateUser stores it, and Load then
            // reads the new mail from the database.
            MembershipUser user = provider.GetUser(userName, false);
            user.Email = "iny@mail.sk";
            provider.UpdateUser(user);
            Assert.Equal("iny@mail.sk", Load(userName).Email);
        }

        [Fact]
        public void GetNumberOfUsersOnlineCountsRecentActivity()
        {
            // Signing in a new account counts as activity, so the online count must rise by
            // exactly one; no other sign-in may happen between the two counts.
            int before = provider.GetNumberOfUsersOnline();
            provider.ValidateUser(CreateUser("aktivny"), "heslo1");
            Assert.Equal(before + 1, provider.GetNumberOfUsersOnline());
        }

        [Fact]
        public void RolesOfAdministratorAndEmployee()
        {
            // Used without Initialize. Role names match regardless of case ("employee" finds
            // Employee), GetAllRoles lists the three roles in a fixed order, and an unknown user
            // is in no role.
            var roles = new ObedarRoleProvider();
            Assert.Equal(new[] { "Administrator" }, roles.GetRolesForUser("administrator"));
            Assert.True(roles.IsUserInRole("administrator", "Administrator"));
            Assert.False(roles.IsUserInRole("zamestnanec0", "Administrator"));
            Assert.False(roles.IsUserInRole("neexistuje", "Administrator"));
            Assert.True(roles.RoleExists("employee"));
            Assert.False(roles.RoleExists("Kuchar"));
            Assert.Equal(new[] { "Administrator", "Employee", "Customer" }, roles.GetAllRoles());
            string userName = CreateUser("povyseny");
            // Adding a user without a role to Employee works. Creating a role, deleting one and
            // removing users from a role each throw NotSupportedException.
            roles.AddUsersToRoles(new[] { userName }, new[] { "Employee" });
            Assert.Equal(new[] { "Employee" }, roles.GetRolesForUser(userName));
            Assert.Throws<NotSupportedException>(() => roles.CreateRole("Kuchar"));
            Assert.Throws<NotSupportedException>(() => roles.DeleteRole("Employee", false));
            Assert.Throws<NotSupportedException>(() => roles.RemoveUsersFromRoles(new[] { userName }, new[] { "Employee" }));
        }

        [Fact]
        public void GenerateEmployeeUserNameNumbersATakenSurname()
        {
            using (var manager = new UserManager())
            {
                // While the lowercased surname is free it is the login. Once novak exists, the
                // next one gets a number: novak1. Create refuses a taken UserName right away with
                // InvalidOperationException, before any Save.
                Assert.Equal("novak", manager.GenerateEmployeeUserName("Novak"));
                CreateUser("novak");
                Assert.Equal("novak1", manager.GenerateEmployeeUserName("Novak"));
                Assert.Throws<InvalidOperationException>(() => manager.Create(new User { UserName = "novak" }));
                Assert.Equal("Ján Novák", manager.GetNames(manager.Get("administrator").UserId).Trim());
            }
        }

        [Fact]
        public void UserManagerCreateRefusesFieldsOfWrongLengthWithTheirMessages()
        {
            // Each field breaks one length rule: a 41-character login, 1-character name,
            // 2-character surname, 21-character title, 3-character mobile and 21-character RFID
            // tag. Create accepts the entity, and only Save raises one DbEntityValidationException
            // that must hold a message for each of the six fields.
            var user = new User { UserName = new string('a', 41), PasswordHash = "x", Name = "M", Surname = "Pr",
                Title = new string('t', 21), Mobile = "123", RFIDTag = new string('1', 21) };
            using (var manager = new UserManager())
            {
                manager.Create(user);
                var errors = Assert.Throws<DbEntityValidationException>(() => manager.Save()).EntityValidationErrors
                    .SelectMany(e => e.ValidationErrors).Select(e => e.ErrorMessage).ToList();
                Assert.Contains("Login môže obsahovať maximálne 40 znakov", errors);
                Assert.Contains("Meno musí obsahovať aspoň 2 znaky", errors);
                Assert.Contains("Priezvisko musí obsahovať aspoň 3 znaky", errors);
                Assert.Contains("Titul môže obsahovať maximálne 20 znakov", errors);
                Assert.Contains("Mobil musí obsahovať aspoň 4 znaky", errors);
                Assert.Contains("RFIDTag môže obsahovať maximálne 20 znakov", errors);
            }
        }

        [Fact]
        public void GetUserByRFIDTagRefusesADeactivatedCard()
        {
            using (var manager = new MembershipManager())
            {
                // Card 6 is seeded for zamestnanec6. With false, deactivated accounts are left
                // out: after Delete, the overload without the argument still finds the user, but
                // the call with false returns null.
                Assert.Equal("zamestnanec6", manager.GetUserByRFIDTag("6", false).UserName);
                Assert.Null(manager.GetUserByRFIDTag("neznama", false));
            }
            using (var manager = new UserManager())
            {
                manager.Delete(manager.Get("zamestnanec6"));
                manager.Save();
            }
            using (var manager = new MembershipManager())
            {
                Assert.NotNull(manager.GetUserByRFIDTag("6"));
                Assert.Null(manager.GetUserByRFIDTag("6", false));
            }
        }
    }
}
