/*
 * Plain holder for a user id with an order count and a final price; it has no logic.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Obedar.Membership;

namespace Obedar.Model
{
	public class StatisticsModel
	{
		public int UserId { get; set; }
		public int NumberOfOrders { get; set; }
		public decimal FinalPrice { get; set; }
	}

}
