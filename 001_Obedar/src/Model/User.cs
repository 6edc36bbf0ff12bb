/*
 * Maps an account: login name, password hash, personal and contact details, activity dates, a
 * failed-login counter, role, approval flag and an RFID tag. DataAnnotations validation covers the
 * text fields, and GetRoleDescription gives a role label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Obedar.Membership;

namespace Obedar.Model
{
    [Table("User")]
	public class User
	{
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[Key]
		public int UserId { get; set; }

		[Required(ErrorMessage = "Vyplňte {0}, prosím")]
		[Display(Name = "Login")]
		[MaxLength(40, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		public string UserName { get; set; }

		[Required(ErrorMessage = "Vyplňte {0}, prosím")]
		[Display(Name = "Heslo")]
		public string PasswordHash { get; set; }

		[Display(Name = "Meno")]
		[MaxLength(20, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		[Required(ErrorMessage = "Vyplňte {0}, prosím")]
        [MinLength(2 , ErrorMessage = "{0} musí obsahovať aspoň {1} znaky")]
		public string Name { get; set; }

        [MinLength(3, ErrorMessage = "{0} musí obsahovať aspoň {1} znaky")]
        [MaxLength(20, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		[Required(ErrorMessage = "Vyplňte {0}, prosím")]
		[Display(Name = "Priezvisko")]
		public string Surname { get; set; }

		[Display(Name = "Titul")]
		[MaxLength(20, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		public string Title { get; set; }

		/// <summary>
		/// All four dates use datetime2, which can store DateTime.MinValue, the value the seed
		/// writes into them.
		/// </summary>
		[Column(TypeName = "datetime2")]
		public DateTime LastActivityDate { get; set; }

		[Column(TypeName = "datetime2")]
		public DateTime LastLoginDate { get; set; }

		[Column(TypeName = "datetime2")]
		public DateTime CreationDate { get; set; }

		[Column(TypeName = "datetime2")]
		public DateTime LastPasswordChangeDate { get; set; }

		/// <summary>
		/// Nullable, so a row may have no counter value at all rather than zero.
		/// </summary>
		public int? FailedLoginAttempts { get; set; }


		[EmailAddress(ErrorMessage = "{0} zlý formát")]
		public string Email { get; set; }

        /// <summary>
        /// Accepts an optional +421 or 0 prefix, then three groups of three digits, each optionally
        /// preceded by a single space. For example, 0905 123 456 matches: prefix 0, then 905, 123
        /// and 456.
        /// </summary>
        [MinLength(4, ErrorMessage = "{0} musí obsahovať aspoň {1} znaky")]
        [RegularExpression(@"^(\+421|0)? ?[0-9]{3} ?[0-9]{3} ?[0-9]{3}$", ErrorMessage = "Zadajte číslo v tvare: +4219YZXXXXXX alebo 09YZXXXXXX")]
        [Display(Name = "Mobil")]
        [MaxLength(15, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		public string Mobile { get; set; }

		/// <summary>
		/// Holds a UserRoles value as a nullable int.
		/// </summary>
		public int? Role { get; set; }

		public bool IsApproved { get; set; }

		[MaxLength(20, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
		public string RFIDTag { get; set; }

        /// <summary>
        /// A null Role, or any value other than Administrator or Employee, falls through to
        /// Neznámy.
        /// </summary>
        public string GetRoleDescription()
	    {
	        if (Role != null)
	        {
	            var ur = (UserRoles)Role.Value;
	            switch (ur)
	            {
                    case UserRoles.Administrator:
                        return "Administrátor";
                    case UserRoles.Employee:
                        return "Zamestnanec";
	                
	            }
	        }
	        return "Neznámy";
	    }
        public virtual ICollection<Order> Orders { get; set; }
    }
}
