/*
 * Maps an order, which links a required user and menu item and keeps an integer state that
 * GetStateDescription turns into a label.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obedar.Model
{
    [Table("Order")]
    public class Order
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int OrderId { get; set; }

        /// <summary>
        /// Holds an OrderState value stored as an int.
        /// </summary>
        public int State { get; set; }

        [Display(Name = "Zamestnanec")]
        [Required]
        public virtual User User { get; set; }

        [Required]
        public virtual MenuItem MenuItem { get; set; }

        /// <summary>
        /// Canceled names the same state as Deleted: an order is cancelled with the "Delete" command.
        /// </summary>
        public enum OrderState
        {
            Active = 0,
            Processed = 1,
            Deleted = 2,
            Canceled = 2
        }



        /// <summary>
        /// Casts any int to OrderState. 0 gives Aktívna, 1 gives Spracovaná, and 2 (Deleted or
        /// Canceled) gives Zrušená. Any other value, such as 3, gives Neznámy.
        /// </summary>
        public static string GetStateDescription(int state)
        {
            OrderState os = (OrderState) state;
            switch (os)
            {
                case OrderState.Active:
                    return "Aktívna";
                case OrderState.Processed:
                    return "Spracovaná";
                case OrderState.Canceled:
                    return "Zrušená";
                default:
                    return "Neznámy";
            }
        }
    }
}
