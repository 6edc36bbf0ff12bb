using Obedar.Managers.Interfaces;
using Obedar.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Obedar.Managers
{
    /// <summary>
    /// Changes made by the state methods are not saved here; the caller must save the shared
    /// context afterwards.
    /// </summary>
    public class OrderManager : ManagerBase, IOrderManager
    {
        #region "Constructor"

        /// <summary>
        /// Default constructor of the OrderManager with the new context object.
        /// </summary>
        public OrderManager()
            : this(null)
        { }

        /// <summary>
        /// Constructor of the OrderManger with the context object.
        /// </summary>
        /// <param name="db">Existing ObedarContext object will be used in the OrderManager object.</param>
        public OrderManager(ObedarContext db)
            : base(db)
        { }
        #endregion
        /// <summary>
        /// Returns null when no order has this id; only the User is loaded eagerly.
        /// </summary>
        public Order Get(int id)
        {
            return DatabaseContext.Orders
                .Include(x => x.User)
                .FirstOrDefault(o => o.OrderId == id);
        }
        /// <summary>
        /// Returns all the Order objects. Does not retrieve the related User or MenuItem object.
        /// </summary>
        /// <returns>All the Order objects.</returns>
        public IEnumerable<Order> List()
        {
            // Loads every order into memory on each call.
            return DatabaseContext.Orders.ToList();
        }

        /// <summary>
        /// Returns the DbSet of Order object.
        /// </summary>
        /// <returns>The DbSet with Order objects.</returns>
        public DbSet<Order> GetOrders()
        {
            // The returned set is live, so queries built on it run against the database and
            // additions go into this context.
            return DatabaseContext.Orders;
        }

        /// <summary>
        /// Creates Orders for the Logged Buffet User.
        /// </summary>
        /// <param name="selectedMealsIds">IDs of the Meal objects the BuffetUser wants to order.</param>
        /// <param name="dateTime">The date for which the meals are ordered.</param>
        /// <param name="username">The username (UserName attribute) of the BuffetUser. </param>
        /// <returns>List of the error messages.</returns>
        public List<String> CreateOrders(List<int> selectedMealsIds, DateTime dateTime, String username)
        {
            //List of error messages.
            List<String> errors = new List<String>();
            //Find current user.
            User user = DatabaseContext.Users.FirstOrDefault(u => u.UserName == username);

            // Records that at least one order was added, so the context is saved only when
            // something changed.
            bool success = false;

            //Iterate through all ordered meal IDs
            foreach (var id in selectedMealsIds.Distinct())
            {
                //Validate if the meal is selectable.
                MealManager mealManager = new MealManager(DatabaseContext);
                // Find is called again for the message, so the id must exist or the Name access
                // throws.
                if (!mealManager.ValidateMeal(id))
                {
                    errors.Add("Obed " + mealManager.Find(id).Name + " nie je možné objednať. Nie je aktívny.");
                    // An inactive meal is skipped and creates no order.
                    continue;
                }

                //Find MenuItem for the meal.
                MenuItem menuItem = DatabaseContext.MenuItems.FirstOrDefault(i => (i.Meal.MealId == id && i.DailyMenu.Date == dateTime.Date));
                //Check if the meal is on that day's menu and the user has not ordered this MenuItem yet.
                if (menuItem != null && CanCreateOrder(menuItem, username))
                {
                    //Create new order.
                    Order order = new Order
                    {
                        MenuItem = menuItem,
                        State = (int) Order.OrderState.Active,
                        User = user
                    };
                    // Orders added in this loop are not yet in the database, so the duplicate
                    // check does not see them; the loop takes each id once.
                    DatabaseContext.Orders.Add(order);
                    //At least one order is created.
                    success = true;
                }
                else
                {
                    //Error messages for unsuccessful orders.
                    errors.Add("Obed " + mealManager.Find(id).Name + " nebolo možné objednať.");
                }

            }

            //Save all changes.
            if (success)
                Save();

            // An empty list means every requested meal was ordered.
            return errors;
            
        }

        /// <summary>
        /// Checks if the MenuItem can be ordered by the user.
        /// </summary>
        /// <param name="menuItem">MenuItem object to be checked for.</param>
        /// <param name="username">Username (UserName attribute) of the user that wants to order one of the MenuItems</param>
        /// <returns>FALSE if the user already has this MenuItem in orders. TRUE otherwise.</returns>
        private bool CanCreateOrder(MenuItem menuItem, String username)
        {
            // This query runs against the database and ignores orders that are added but not yet
            // saved.
            return !DatabaseContext.Orders.Any(
                o => (o.User.UserName == username && o.MenuItem.MenuItemId == menuItem.MenuItemId));
        }
        /// <summary>
        /// Sets the state of the specified Order to Inactive.
        /// </summary>
        /// <param name="order">Order to be deleted.</param>
        /// <returns>FALSE if the Order isn't deletable.</returns>
        public bool Delete(Order order)
        {
            // MenuItem and DailyMenu must be loaded or loadable, or the date check throws.
            if (order == null)
                throw new ArgumentNullException("order");

            //if the order is for today or an earlier date.
			if (order.MenuItem.DailyMenu.Date <= DateTime.Today)
            {
                return false;
            }

            // Only an active order can be cancelled; a processed order stays processed.
            if (order.State == (int)Order.OrderState.Active)
            {
                order.State = (int)Order.OrderState.Deleted;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the state of the specified Order from Inactive to Active.
        /// </summary>
        /// <param name="order">Order to be restored.</param>
        /// <returns>FALSE if the Order isn't restorable.</returns>
        public bool Restore(Order order)
        {
            if (order == null)
                throw new ArgumentNullException("order");

            //if the order is for today or an earlier date.
            if (order.MenuItem.DailyMenu.Date <= DateTime.Today)
            {
                return false;
            }

            // Only a deleted order can be restored.
            if (order.State == (int)Order.OrderState.Deleted)
            {
                order.State = (int)Order.OrderState.Active;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the state of the specified Order to Processed.
        /// </summary>
        /// <param name="order">Order to be set as processed.</param>
        /// <returns>FALSE if the order cannot be processed.</returns>
        public bool ProcessOrder(Order order)
        {
            if (order == null)
                throw new ArgumentNullException("order");

            // There is no date check here, so an order can be processed on any day.
            if (order.State == (int)Order.OrderState.Active)
            {
                order.State = (int)Order.OrderState.Processed;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the state of the specified Order to Processed.
        /// </summary>
        /// <param name="orderId">ID of the order to be set as processed.</param>
        /// <returns>FALSE if the order cannot be processed.</returns>
        public bool ProcessOrder(int orderId)
        {
            // An unknown id returns false instead of throwing, unlike the overload that takes an
            // Order.
            Order order = DatabaseContext.Orders.FirstOrDefault(o => o.OrderId == orderId);

            if (order == null)
            {
                return false;
            }

            if (order.State == (int)Order.OrderState.Active)
            {
                order.State = (int)Order.OrderState.Processed;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns all orders of the user for specified date.
        /// </summary>
        /// <param name="date">Date of the orders.</param>
        /// <returns>A collection of Orders that are made for specified date</returns>
        public IEnumerable<Order> GetOrders(DateTime date, String username)
        {
            // Passing true includes deleted orders.
            return GetOrders(date, username, true);
        }

        /// <summary>
        /// Returns all orders for specified date. If parameter allOrders is true then returns all orders, alternatively only active and processed.
        /// </summary>
        /// <param name="date">Date of the orders.</param>
        /// <returns>Collection of the Order objects that are made for specified date.</returns>
        public IEnumerable<Order> GetOrders(DateTime date, String username, bool allOrders)
        {
            // Only the date part is compared, so a time of day in the argument does not matter.
            var dailyMenu = DatabaseContext.DailyMenus.FirstOrDefault(dm => dm.Date == date.Date);
            if (dailyMenu != null && username != null)
            {
                //retrieve the user.
                var user = DatabaseContext.Users.First(u => u.UserName == username);
                //retrieve the related meals and return the orders. The list is materialized before
                // it is returned, so it does not depend on later changes to the context.
                return DatabaseContext.Orders.Include(s => s.MenuItem.Meal).
                    Where(o => o.MenuItem.DailyMenu.DailyMenuId == dailyMenu.DailyMenuId &&
                           o.User.UserId == user.UserId && (allOrders || o.State != (int) Order.OrderState.Deleted)).ToList();
            }
            else
            {
                return new List<Order>();
            }
        }

       

        /// <summary>
        /// Returns all active orders for specified date.
        /// </summary>
        /// <param name="date">Date of the orders.</param>
        /// <returns>A collection of Orders that are made for specified date</returns>
        public IEnumerable<Order> GetOrders(DateTime date, User user)
        {
            //retrieve the daily menu.
            var dailyMenu = DatabaseContext.DailyMenus.FirstOrDefault(dm => dm.Date == date.Date);
            // This overload always leaves out deleted orders.
            if (dailyMenu != null && user != null)
            {
                //retrieve the orders.
                return DatabaseContext.Orders.Include(s => s.MenuItem.Meal).Where(
                        o => o.MenuItem.DailyMenu.DailyMenuId == dailyMenu.DailyMenuId &&
                             o.User.UserId == user.UserId && 
			     o.State != (int)Order.OrderState.Deleted).ToList();
            }
            else
            {
                return new List<Order>();
            }
        }

        /// <summary>
        /// return all the orders in the specified time span.
        /// </summary>
        /// <param name="dateFrom">Starting date of the orders.</param>
        /// <param name="dateTo">Last date of the orders.</param>
        /// <param name="onlyActive">If true, only active orders are returned.</param>
        /// <returns>A collection of the Orders in the time span.</returns>
        public IQueryable<Order> GetOrders(DateTime dateFrom, DateTime dateTo, bool onlyActive)
        {
            // The active filter is added to the query returned by the overload that takes a user;
            // that overload already excludes deleted orders.
            if (onlyActive)
                return GetOrders(dateFrom, dateTo, null).Where(o => o.State == (int)Order.OrderState.Active);
            
            return GetOrders(dateFrom, dateTo, null);
        }

        /// <summary>
        /// Both dates are inclusive and are compared by date only. A null user means orders of all
        /// users. The query is deferred and runs when it is enumerated.
        /// </summary>
        public IQueryable<Order> GetOrders(DateTime dateFrom, DateTime dateTo, User user)
        {
            if (user != null)
            {
                // User is loaded only in this branch.
                return DatabaseContext.Orders.Include(s => s.User).Include(s => s.MenuItem.Meal).Where(
                        o => o.MenuItem.DailyMenu.Date >= dateFrom.Date && o.MenuItem.DailyMenu.Date <= dateTo.Date &&
                            o.User.UserId == user.UserId && o.State != (int)Order.OrderState.Deleted);
            }
            else
            {
                return DatabaseContext.Orders.Include(s => s.MenuItem.Meal).Where(
                        o => o.MenuItem.DailyMenu.Date >= dateFrom.Date && o.MenuItem.DailyMenu.Date <= dateTo.Date && o.State != (int)Order.OrderState.Deleted);
            }

        }
    }
}
