/*
 * Maps meals to the Meal table. MainMeal and Soup are subtypes that add no columns and differ only
 * by runtime type, and GetMealTypeString turns that type into a label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Obedar.Model
{
	[Table("Meal")]
	public class Meal
	{
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[Key]
		public int MealId { get; set; }
        
        /// <summary>
        /// A name must be 4 to 20 characters long, so a three-letter name fails validation.
        /// </summary>
        [Required(ErrorMessage = "Vyplňte {0}, prosím")]
		[MinLength(4, ErrorMessage = "{0} musí byť obsahovať aspoň {1} znakov")]
		[MaxLength(20, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
        [Display(Name = "Názov")]
        public string Name { get; set; }

        [Display(Name = "Popis")]
        [StringLength(250, ErrorMessage = "{0} môže obsahovať maximálne {1} znakov")]
        public string Description { get; set; }

        [Required(ErrorMessage = "Vyberte {0}, prosím")]
        [Display(Name = "Stav")]
        public int State { get; set; }    

		/// <summary>
		/// The price must be between 0 and 100 inclusive.
		/// </summary>
		[Range(0, 100, ErrorMessage = "{0} môže nadobúdať hodnoty od {1} do {2}. Desatinnú časť oddeľuje čiarka. Príklad: 2,50")]
		[Display(Name = "Cena")]
        [Required(ErrorMessage = "Vyplňte {0}, prosím")]
        public decimal Price { get; set; }

        public virtual ICollection<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Picks the label from the runtime subtype, checking Soup first and then MainMeal; a plain
        /// Meal gets Neznámy. The returned strings match the name constants of the two subtypes.
        /// </summary>
        public string GetMealTypeString()
        {
            if(this is Soup)
            {
				return "Polievka";
            }
            else if(this is MainMeal)			
            {
				return "Hlavné jedlo";
            }
            return "Neznámy";
        }
    }
    public class MainMeal : Meal
	{
		public const string name = "Hlavné jedlo";
	}
    public class Soup : Meal
	{
		public const string name = "Polievka";
	}
}
