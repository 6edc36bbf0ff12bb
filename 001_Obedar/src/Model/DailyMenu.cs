/*
 * Maps one menu day to the DailyMenu table: an identity key, a required date and the menu items
 * offered that day.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obedar.Model
{
    [Table("DailyMenu")]
    public class DailyMenu
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DailyMenuId { get; set; }

        /// <summary>
        /// A datetime2 column holds the whole DateTime range, not only the narrower SQL datetime
        /// range.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:d}", ApplyFormatInEditMode = true)]
        [Required]
        [Column(TypeName = "datetime2")]
        [Display(Name = "Dátum")]
        public DateTime Date { get; set; }

        public virtual ICollection<MenuItem> MenuItems { get; set; }


    }
}
