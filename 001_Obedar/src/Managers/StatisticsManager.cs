/*
 * Builds per-user spending summaries and per-day meal counts from orders fetched through an
 * OrderManager that shares this manager's database context. Both methods group the fetched orders
 * and turn each group into a model, returned as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obedar.Managers.Interfaces;
using Obedar.Model;

namespace Obedar.Managers
{
    public class StatisticsManager : ManagerBase, IStatisticsManager
    {
        public StatisticsManager()
            : this(null)
        {
            
        }
        public StatisticsManager(ObedarContext db)
            : base(db)
        {

        }


        /// <summary>
        /// Groups the orders in the range by user id; for a user with two orders whose meals cost
        /// 3.50 and 4.00, FinalPrice is 7.50 and NumberOfOrders is 2. onlyActive is passed straight
        /// to GetOrders.
        /// </summary>
        public List<StatisticsModel> GetStatistics(DateTime fromD, DateTime toD, bool onlyActive)
        {
            using (var orderMngr = new OrderManager(this.DatabaseContext))
            {
                return orderMngr.GetOrders(fromD, toD, onlyActive).GroupBy(n => n.User.UserId).Select(
                    g =>
                    new StatisticsModel
                    {
                        UserId = g.Key,
                        FinalPrice = g.Sum(o => o.MenuItem.Meal.Price),
                        NumberOfOrders = g.Count(),
                    }
                    ).ToList();
            }


        }

        public List<SchedulerModel> GetSchedulerStatistics(DateTime date)
        {
            using (var orderMngr = new OrderManager(this.DatabaseContext))
            {
                // Passing the same date as both bounds limits the query to that one day; grouping
                // is by menu item, so two menu items offering the same meal produce two rows.
                return orderMngr.GetOrders(date, date, true).GroupBy(n => n.MenuItem)
                    .Select(g =>
                                new SchedulerModel
                                    {
                                        Date = date,
                                        Meal = g.Key.Meal,
                                        Count = g.Count()
                                    }).ToList();
            }
            
        }
    }

}
