/*
 * Implements an ASP.NET membership provider over the application's User records, reached through
 * UserManager or directly through ObedarContext. Initialize must run first: it sets built-in
 * defaults and then overrides them from the configuration keys, and those fields drive the
 * password policy checks and the storage format used by TransformPassword. Creating a user and
 * changing a password check the new password through the ValidatingPassword event and
 * ValidatePassword, then store TransformPassword's output. Login transforms the supplied password
 * the same way and compares strings, so both sides depend on the same PasswordFormat. One helper
 * turns stored users into MembershipUser objects for both single lookups and paged searches.
 */
using Obedar.Managers;
using Obedar.Model;
using Obedar.Security;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;

namespace Obedar.Membership
{
    public class ObedarMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Used as the default for MaxInvalidPasswordAttempts when the configuration has no
        /// maxinvalidpasswordattempts key.
        /// </summary>
        public const int MaximumFailedLoginAttempts = 10;

        #region Members

        bool _enablePasswordReset;
        bool _enablePasswordRetrieval;
        int _maxInvalidPasswordAttempts;
        int _minRequiredNonAlphanumericCharacters;
        int _minRequiredPasswordLength;
        int _passwordAttemptWindow;
        string _applicationName;
        MembershipPasswordFormat _passwordFormat;
        string _userNameValidationRegularExpression;
        string _passwordStrengthRegularExpression;
        bool _requiresQuestionAndAnswer;
        bool _requiresUniqueEmail;

        #endregion

        /// <summary>
        /// Defaults are assigned after base.Initialize and before the config loop, so any
        /// recognised key replaces its default whatever its position. Keys are compared in lower
        /// case, so "EnablePasswordReset" and "enablepasswordreset" are the same key, and
        /// unrecognised keys are ignored. Boolean.Parse, Int32.Parse and Enum.Parse throw on
        /// malformed values, so a bad entry stops initialization. This Enum.Parse overload is
        /// case-sensitive, so passwordformat must be spelled like a MembershipPasswordFormat member
        /// such as Hashed.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Verify that config isn't null
            if (config == null)
                throw new ArgumentNullException("config");

            // Assign the provider a default name if it doesn't have one
            if (String.IsNullOrEmpty(name))
                name = "ObedarMembershipProvider";

            // Remove the description line from config if it's null or empty.
            if (String.IsNullOrEmpty(config["description"]))
            {
                // A blank description is replaced before base.Initialize reads it, so the provider
                // reports a non-empty description either way.
                config.Remove("description");
                config.Add("description", "Obedar Membership Provider");
            }

            // Call the base class's Initialize method
            base.Initialize(name, config);

            _applicationName = "Obedar";
            _enablePasswordReset = true;
            _enablePasswordRetrieval = false;
            _maxInvalidPasswordAttempts = ObedarMembershipProvider.MaximumFailedLoginAttempts;
            _minRequiredNonAlphanumericCharacters = 0;
            _minRequiredPasswordLength = 5;
            _passwordAttemptWindow = 60;
            // TransformPassword reads this format both when storing a password and when
            // ValidateUserInternal checks one.
            _passwordFormat = MembershipPasswordFormat.Hashed;
            _userNameValidationRegularExpression = ".*";
            _passwordStrengthRegularExpression = ".*";
            _requiresQuestionAndAnswer = false;
            _requiresUniqueEmail = false;

            
            // Retrieve parameter values from the configuration
            foreach(String parameter in config.Keys)
            {
                switch(parameter.ToLower())
                {
                    case "applicationname":
                        _applicationName = config[parameter];
                        break;
                    case "enablepasswordreset":
                        _enablePasswordReset = Boolean.Parse(config[parameter]);
                        break;
                    case "enablepasswordretrieval":
                        _enablePasswordRetrieval = Boolean.Parse(config[parameter]);
                        break;
                    case "maxinvalidpasswordattempts":
                        _maxInvalidPasswordAttempts = Int32.Parse(config[parameter]);
                        break;
                    case "minrequirednonalphanumericcharacters":
                        _minRequiredNonAlphanumericCharacters = Int32.Parse(config[parameter]);
                        break;
                    case "minrequiredpasswordlength":
                        _minRequiredPasswordLength = Int32.Parse(config[parameter]);
                        break;
                    case "passwordattemptwindow":
                        _passwordAttemptWindow = Int32.Parse(config[parameter]);
                        break;
                    case "passwordformat":
                        _passwordFormat = (MembershipPasswordFormat)Enum.Parse(typeof(MembershipPasswordFormat), config[parameter]);
                        break;
                    case "usernamevalidationregularexpression":
                        _userNameValidationRegularExpression = config[parameter];
                        break;
                    case "passwordstrengthregularexpression":
                        _passwordStrengthRegularExpression = config[parameter];
                        break;
                    case "requiresquestionandanswer":
                        _requiresQuestionAndAnswer = Boolean.Parse(config[parameter]);
                        break;
                    case "requiresuniqueemail":
                        _requiresUniqueEmail = Boolean.Parse(config[parameter]);
                        break;
                }
            }
        }

        #region Properties

        public override string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public override bool EnablePasswordReset
        {
            get { return _enablePasswordReset; }
        }

        public override bool EnablePasswordRetrieval
        {
            get { return _enablePasswordRetrieval; }
        }

        public override int MaxInvalidPasswordAttempts
        {
            get { return _maxInvalidPasswordAttempts; }
        }

        public override int MinRequiredNonAlphanumericCharacters
        {
            get { return _minRequiredNonAlphanumericCharacters; }
        }

        public override int MinRequiredPasswordLength
        {
            get { return _minRequiredPasswordLength; }
        }

        public override int PasswordAttemptWindow
        {
            get { return _passwordAttemptWindow; }
        }

        public override MembershipPasswordFormat PasswordFormat
        {
            get { return _passwordFormat; }
        }

        public string UserNameValidationRegularExpression
        {
            get { return _userNameValidationRegularExpression; }
        }

        public override string PasswordStrengthRegularExpression
        {
            get { return _passwordStrengthRegularExpression; }
        }
         
        public override bool RequiresQuestionAndAnswer
        {
            get { return _requiresQuestionAndAnswer; }
        }

        public override bool RequiresUniqueEmail
        {
            get { return _requiresUniqueEmail; }
        }


        #endregion


        /// <summary>
        /// The name and surname parameters sit where the base signature has the password question
        /// and answer, so callers going through Membership.CreateUser pass them in those positions.
        /// A taken username returns null with DuplicateUserName and a rejected password returns
        /// null with InvalidPassword; nothing is stored in either case.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string name, string surname,
                            bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            if (UserNameExists(username))
            {
                // Correctly set the status to indicate the username is taken
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }

            // Validate the password that was passed in by using the Validating Password event
            var args = new ValidatePasswordEventArgs(username, password, true);
            // Raises ValidatingPassword with isNewUser true. A handler that sets Cancel rejects
            // the password even when it passes the length and non-alphanumeric rules.
            OnValidatingPassword(args);

            // If the password is not valid set the status to invalid password and return null
            if (args.Cancel || !ValidatePassword(password))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            User iUser = new User();

            // Assign all the properties to the user
            iUser.UserName = username;
            iUser.Email = email;
            iUser.Name = name;
            iUser.Surname = surname;
            iUser.IsApproved = isApproved;
            iUser.CreationDate = DateTime.Now;
            // DateTime.MinValue marks activity, login and password change as not yet happened.
            // With this LastActivityDate, GetNumberOfUsersOnline does not count the new user until
            // a login or an online lookup stamps a real time.
            iUser.LastActivityDate = DateTime.MinValue;
            iUser.LastLoginDate = DateTime.MinValue;
            iUser.LastPasswordChangeDate = DateTime.MinValue;
            // Stored in the current PasswordFormat. ValidateUserInternal later transforms a login
            // password the same way and compares the two strings.
            iUser.PasswordHash = TransformPassword(password);

            // Assign the default role of a customer to the user
            iUser.Role = (int)UserRoles.Customer;

            using (var uMan = new UserManager())
            {
                uMan.Create(iUser);
                uMan.Save();
            }

            status = MembershipCreateStatus.Success;
            return GetMembershipUserFromInternalUser(iUser);
        }

        /// <summary>
        /// Existence is checked through the private GetUser, whose UserManager is already disposed.
        /// The user is then fetched again from the manager that deletes it, so Delete and Save work
        /// on an entity that this manager loaded.
        /// </summary>
        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            User user = GetUser(username);
            if(user != null)
            {
                using (var uMan = new UserManager())
                {
                    uMan.Delete(uMan.Get(username));
                    uMan.Save();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throws for an unknown user. Returns false when the old password is wrong or the account
        /// is not approved. A new password that is cancelled by the ValidatingPassword event or
        /// fails ValidatePassword throws ArgumentException instead of returning false.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            User user = GetUser(username);

            // Ensure the user exists
            if (user == null)
                throw new Exception("User does not exist!");

            if(ValidateUserInternal(user, oldPassword))
            {
                var args = new ValidatePasswordEventArgs(username, newPassword, false);
                OnValidatingPassword(args);

                if (args.Cancel || !ValidatePassword(newPassword))
                    throw new ArgumentException("Password doesn't meet password strength requirements!");

                using (var uMan = new UserManager())
                {
                    // The user is re-fetched from this UserManager so the new hash is set on an
                    // entity the manager saves. The User returned by GetUser came from a manager
                    // that has already been disposed.
                    uMan.Get(username).PasswordHash = TransformPassword(newPassword);
                    uMan.Save();
                }
                return true;
            }

            return false;
        }
        #region Find members methods

            public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
            {
                return FindUsersByName(emailToMatch, pageIndex, pageSize, out totalRecords);
            }

            /// <summary>
            /// Matches users whose UserName contains the given text as a substring. Pages are
            /// zero-based: pageIndex 2 with pageSize 10 skips 20 rows and returns rows 21 to 30 in
            /// UserId order. totalRecords counts every match, not just the rows on the page.
            /// </summary>
            public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
            {
                List<User> users;
                using (var dbContext = new ObedarContext())
                {
                    // Ordering by UserId before Skip keeps page boundaries the same from one call
                    // to the next.
                    users = dbContext.Users.Where(u => u.UserName.Contains(usernameToMatch)).OrderBy(u => u.UserId).Skip(pageSize * pageIndex).Take(pageSize).ToList();
                    totalRecords = dbContext.Users.Count(u => u.UserName.Contains(usernameToMatch));
                }

                return CreateMembershipCollectionFromInternalList(users);
            }

            /// <summary>
            /// Uses the same zero-based paging as FindUsersByName, without a name filter;
            /// totalRecords is the count of all users.
            /// </summary>
            public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
            {
                List<User> users;
                using(var dbContext = new ObedarContext())
                {
                    users = dbContext.Users.OrderBy(u => u.UserId).Skip(pageSize * pageIndex).Take(pageSize).ToList();
                    totalRecords = dbContext.Users.Count();
                }

                return CreateMembershipCollectionFromInternalList(users);
            }

            public override string GetUserNameByEmail(string email)
            {
                return email;
            }

            /// <summary>
            /// providerUserKey must be a boxed int, the UserId that
            /// GetMembershipUserFromInternalUser puts into each MembershipUser. An id with no
            /// matching row yields null.
            /// </summary>
            public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
            {
                using(var dbContext = new ObedarContext())
                {
                    var user = dbContext.Users.FirstOrDefault(u => u.UserId == (int)providerUserKey);
                    return GetMembershipUserFromInternalUser(user);
                }
            }

            /// <summary>
            /// When userIsOnline is true, a found user's LastActivityDate is set to now and saved,
            /// and that is the value GetNumberOfUsersOnline counts. An unknown name returns null
            /// without saving.
            /// </summary>
            public override MembershipUser GetUser(string username, bool userIsOnline)
            {
                using (var uMan = new UserManager())
                {
                    User iUser = uMan.Get(username);

                    if (iUser != null)
                    {
                        if (userIsOnline)
                        {
                            iUser.LastActivityDate = DateTime.Now;
                            uMan.Save();
                        }
                    }

                    return this.GetMembershipUserFromInternalUser(iUser);
                }
            }
        #endregion

        #region Updating/Verifying users methods
            /// <summary>
            /// Resolves the stored User through the private one-argument GetUser. A match resets
            /// FailedLoginAttempts to 0 and stamps LastLoginDate and LastActivityDate. A mismatch
            /// adds one to FailedLoginAttempts, and so does an unapproved account given the right
            /// password. Each branch reloads the row by UserId in its own ObedarContext, so the
            /// change is saved through the context that loaded it.
            /// </summary>
            public override bool ValidateUser(string username, string password)
            {
                // Ensure the user exists
                User user = GetUser(username);
                if (user == null) 
                    return false;

                if(this.ValidateUserInternal(user, password))
                {
                    // Successful login. Update the last logged in date time
                    using (var dbContext = new ObedarContext())
                    {
                        var dataMember = dbContext.Users.FirstOrDefault(u => u.UserId == user.UserId);

                        dataMember.FailedLoginAttempts = 0;
                        dataMember.LastLoginDate = DateTime.Now;
                        dataMember.LastActivityDate = DateTime.Now;

                        dbContext.SaveChanges();
                    }

                    return true;
                }

                using (var dbContext = new ObedarContext())
                {
                    var dataMember = dbContext.Users.FirstOrDefault(u => u.UserId == user.UserId);

                    // For example, a stored count of 2 becomes 3 after this failed attempt.
                    dataMember.FailedLoginAttempts = dataMember.FailedLoginAttempts + 1;

                    dbContext.SaveChanges();
                }

                // Invalid password
                return false;
            }

            public override void UpdateUser(MembershipUser mUser)
            {
                using (UserManager uMan = new UserManager())
                {
                    User user = uMan.Get(mUser.UserName);
                    if (user != null)
                    {
                        if (!UserNameExists(user.UserName))
                            throw new ArgumentException("Username and / or email are not unique!");

                        // Only Email and IsApproved are copied from the MembershipUser; the stored
                        // user is found by UserName.
                        user.Email = mUser.Email;
                        user.IsApproved = mUser.IsApproved;

                        uMan.Save();
                    }
                    else
                    {
                        throw new ProviderException("User does not exist!");
                    }
                }
            }

            public override string ResetPassword(string username, string answer)
            {
                throw new NotImplementedException("ResetPassword");
            }

            public override bool UnlockUser(string userName)
            {
                throw new NotImplementedException("UnlockUser");
            }

            /// <summary>
            /// Counts users whose LastActivityDate falls within the last
            /// Membership.UserIsOnlineTimeWindow minutes. With a 15-minute window, a call at 12:00
            /// counts activity from 11:45 onward. The window comes from the static Membership
            /// configuration, not from this provider's fields.
            /// </summary>
            public override int GetNumberOfUsersOnline()
            {
                using (var dbContext = new ObedarContext())
                {
                    var onlineSpan = new TimeSpan(0, System.Web.Security.Membership.UserIsOnlineTimeWindow, 0);
                    DateTime compareTime = DateTime.Now.Subtract(onlineSpan);

                    var users = dbContext.Users.Where(u => u.LastActivityDate >= compareTime);

                    return users.Count();
                }
            }
            #endregion

        #region Password methods 
            public override string GetPassword(string username, string answer)
            {
                throw new NotImplementedException("GetPassword");
            }

            public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
            {
                throw new NotImplementedException("ChangePasswordQuestionAndAnswer");
            }
        #endregion

        #region Helper methods
        /// <summary>
        /// Maps a stored User to a MembershipUser tagged with this provider's Name and with UserId
        /// as the provider key. The password question and comment are empty, the user is always
        /// reported as not locked out, and the lockout date is DateTime.MinValue. A null user maps
        /// to null.
        /// </summary>
        private MembershipUser GetMembershipUserFromInternalUser(User user)
        {
            if (user == null) return null;

            return new MembershipUser(this.Name, user.UserName, user.UserId,
                          user.Email, string.Empty, string.Empty, user.IsApproved,
                          false, user.CreationDate, user.LastLoginDate,
                          user.LastActivityDate, user.LastPasswordChangeDate,
                          DateTime.MinValue);
        }

        /// <summary>
        /// Keeps the list order; an empty list gives an empty collection.
        /// </summary>
        private MembershipUserCollection CreateMembershipCollectionFromInternalList(List<User> users)
        {
            MembershipUserCollection muc = new MembershipUserCollection();

            foreach (User user in users)
            {
                muc.Add(this.GetMembershipUserFromInternalUser(user));
            }

            return muc;
        }   
        #endregion

        #region Private methods
        /// <summary>
        /// Clear stores the password unchanged. Hashed stores the output of
        /// SecurityMethods.CreateHash with the SHA256 option. Encrypted stores the UTF-8 bytes,
        /// encrypted by the base class's EncryptPassword, as Base64. The result for the same
        /// password differs between formats, so a value stored under one format does not compare
        /// equal under another.
        /// </summary>
        private string TransformPassword(string password)
        {
            string transformedPassword = String.Empty;

            switch (PasswordFormat)
            {
                case MembershipPasswordFormat.Clear:
                    transformedPassword = password;
                    break;

                case MembershipPasswordFormat.Hashed:
                    transformedPassword = SecurityMethods.CreateHash(password, SecurityMethods.HashAlgorithmType.SHA256);
                    break;

                case MembershipPasswordFormat.Encrypted:
                    byte[] bTmp = System.Text.Encoding.UTF8.GetBytes(password);
                    byte[] bEnc = this.EncryptPassword(bTmp);
                    transformedPassword = Convert.ToBase64String(bEnc);
                    break;
            }

            return transformedPassword;
        }

        /// <summary>
        /// Goes through the private GetUser, so each call opens and disposes its own UserManager.
        /// </summary>
        private bool UserNameExists(string userName)
        {
            return GetUser(userName) != null;
        }

        // Handles user password validation
        private bool ValidateUserInternal(User user, string password)
        {
            // Check user exists
            if (user == null)
                return false;

            // The && short-circuits: approval is checked only after the transformed password
            // equals the stored value.
            string passwordHash = TransformPassword(password);
            return ValidateStaticPassword(user, passwordHash) && ValidateDeactivatedUser(user);
        }

        /// <summary>
        /// Static, so it needs no provider instance. It compares the tag with user.RFIDTag using
        /// String.Compare, which is case-sensitive, and also requires the account to be approved.
        /// </summary>
        public static bool ValidateByRFID(User user, string tag)
        {
            if (user == null)
                return false;

            return String.Compare(user.RFIDTag, tag) == 0 && ValidateDeactivatedUser(user);
        }

        /// <summary>
        /// An unapproved account fails both password and RFID validation.
        /// </summary>
        private static bool ValidateDeactivatedUser(User user)
        {
            // Ensure the user is approved
            return user.IsApproved;
        }

        /// <summary>
        /// Protected virtual, so a derived provider can replace the comparison. The default
        /// requires an exact, case-sensitive match between the transformed input and the stored
        /// value.
        /// </summary>
        protected virtual bool ValidateStaticPassword(User user, string passwordHash)
        {
            if (String.Compare(passwordHash, user.PasswordHash) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// The returned User outlives the UserManager that loaded it. Callers that modify a user
        /// fetch it again through a live manager.
        /// </summary>
        private User GetUser(string userName)
        {
            using (UserManager uMan = new UserManager())
            {
                return uMan.Get(userName);
            }
        }
        #endregion

        /// <summary>
        /// Checks only length and the number of non-word characters against the configured
        /// minimums. With the defaults of 5 and 0, "ab#cd" passes. With
        /// minRequiredNonAlphanumericCharacters set to 2 it fails, because \W finds only one match.
        /// Underscore counts as a word character, so "ab_cd" contributes no match.
        /// </summary>
        private bool ValidatePassword(string password)
        {
            bool isValid = true;

            isValid = isValid && !(password.Length < MinRequiredPasswordLength);

            Regex regex = new Regex(@"\W");  // Match any non-word character.
            isValid = isValid && !(regex.Matches(password).Count < MinRequiredNonAlphanumericCharacters);

            return isValid;
        }
    }
}
