/*
 * Joins one daily menu to one meal, with both links required; the orders placed for that meal on
 * that day hang off the item.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obedar.Model
{
    [Table("MenuItem")]
    public class MenuItem
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int MenuItemId { get; set; }

        [Required]
        public virtual DailyMenu DailyMenu { get; set; }

        [Display(Name="Jedlo")]
        [Required]
        public virtual Meal Meal { get; set; }

        public virtual ICollection<Order> Orders { get; set; }
    }
}
