/*
 * Tests the managers against the database that the "database" collection fixture empties and
 * reseeds once, so every test shares the seeded data. Each test that adds meals or orders uses its
 * own day 100 to 104 days ahead, so its menus and orders cannot collide with the seeded month or
 * with each other. AddMealsToMenu is the common setup: it creates meals and puts them on one day's
 * menu. The tests check manager results, the Slovak error messages and the counts that the
 * managers return.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Obedar.Managers;
using Obedar.Membership;
using Obedar.Model;
using Xunit;

namespace Obedar.Tests
{
    /// <summary>
    /// The managers on PostgreSQL through EF6 and the provider stand-in, each on its own future day.
    /// </summary>
    [Collection("database")]
    public class DatabaseTests
    {
        /// <summary>
        /// Puts new meals on the menu of the day, as MealsCompact.AddMeals_Click does, and returns their ids.
        /// </summary>
        internal static List<int> AddMealsToMenu(DateTime day, params Meal[] meals)
        {
            // One Managers.Obedar holds the menu, meals and items, so a single SaveChanges stores
            // them all.
            using (var obedar = new Managers.Obedar())
            {
                // Getting or creating means a second call for the same day adds to the existing
                // menu.
                DailyMenu menu = obedar.DailyMenuManager.GetOrCreateDailyMenu(day);
                foreach (var meal in meals)
                {
                    obedar.MealManager.Create(meal);
                    menu.MenuItems.Add(new MenuItem { Meal = meal, Orders = new HashSet<Order>() });
                }
                obedar.SaveChanges();
                // Ids are read only after SaveChanges, which fills in the keys the database
                // generated.
                return meals.Select(m => m.MealId).ToList();
            }
        }

        [Fact]
        public void FirstStartCreatesAndSeedsTheDatabase()
        {
            var provider = new ObedarMembershipProvider();
            // An empty configuration is enough for the seeded administrator login to validate.
            provider.Initialize("ObedarMembershipProvider", new NameValueCollection());
            Assert.True(provider.ValidateUser("administrator", "password"));
            using (var manager = new MembershipManager())
            {
                Assert.Equal("zamestnanec3", manager.GetUserByRFIDTag("3").UserName);
            }
            using (var context = new ObedarContext())
            {
                // Other tests add meals at other prices and menus from the 100th day on.
                DateTime end = DateTime.Today.AddDays(30);
                // Seeded meals cost 1; the meals tests add cost 2, 3, 3.50 or 4, so they leave
                // this count alone.
                Assert.Equal(10, context.Meals.Count(m => m.Price == 1));
                Assert.Equal(30, context.DailyMenus.Count(d => d.Date >= DateTime.Today && d.Date < end));
                Assert.Equal(7, context.Orders.Select(o => o.User.UserName).Distinct().Count());
            }
        }

        [Fact]
        public void SeedRunAgainLeavesMenuItemsAndOrdersAsTheyAre()
        {
            using (var context = new ObedarContext())
            {
                int menuItems = context.MenuItems.Count(), orders = context.Orders.Count();
                // Passing true forces the initializer to run again, so the seed runs a second time
                // over existing data.
                context.Database.Initialize(true);
                Assert.Equal(menuItems, context.MenuItems.Count());
                Assert.Equal(orders, context.Orders.Count());
            }
        }

        [Fact]
        public void GetStatisticsSumsPricesAndCountsOrdersPerUser()
        {
            DateTime day = DateTime.Today.AddDays(100);
            var ids = AddMealsToMenu(day, new MainMeal { Name = "Rezeň", Price = 3.50m }, new Soup { Name = "Fazuľová", Price = 4.00m });
            using (var obedar = new Managers.Obedar())
            {
                // An empty error list means both meals were ordered.
                Assert.Empty(obedar.OrderManager.CreateOrders(ids, day, "zamestnanec5"));
                // Single holds because only this test orders on day 100.
                var row = obedar.StatisticsManager.GetStatistics(day, day, false).Single();
                Assert.Equal(obedar.UserManager.Get(row.UserId).UserName, "zamestnanec5");
                // 3.50 + 4.00 = 7.50 over two orders.
                Assert.Equal(7.50m, row.FinalPrice);
                Assert.Equal(2, row.NumberOfOrders);
            }
        }

        [Fact]
        public void GetMealsLeavesOutMealsOnTheMenuAndDeactivatedOnes()
        {
            DateTime day = DateTime.Today.AddDays(101);
            var ids = AddMealsToMenu(day, new MainMeal { Name = "Guláš na menu", Price = 3 });
            using (var obedar = new Managers.Obedar())
            {
                obedar.MealManager.Create(new Soup { Name = "Guláš voľný", Price = 2 });
                var deleted = new Soup { Name = "Guláš zrušený", Price = 2 };
                obedar.MealManager.Create(deleted);
                // The deleted meal must stay out of search results.
                obedar.MealManager.Delete(deleted);
                obedar.SaveChanges();
            }
            using (var manager = new MealManager())
            {
                // On the day, the meal already on its menu and the deleted one are both left out.
                Assert.Equal(new[] { "Guláš voľný" }, manager.GetMeals("", "Guláš", day).Select(m => m.Name));
                // A day later the menu meal is no longer on that day's menu, so it appears; the
                // filter keeps only names starting with "Guláš".
                Assert.Equal(new[] { "Guláš na menu", "Guláš voľný" }, manager.GetMeals("", "Guláš", day.AddDays(1)).Select(m => m.Name).Where(n => n.StartsWith("Guláš")));
            }
        }

        [Fact]
        public void RemoveMenuItemsKeepsAnItemWithOrders()
        {
            DateTime day = DateTime.Today.AddDays(102);
            var ids = AddMealsToMenu(day, new MainMeal { Name = "Objednané", Price = 3 }, new MainMeal { Name = "Neobjednané", Price = 3 });
            using (var obedar = new Managers.Obedar())
            {
                // Only the first meal gets an order.
                obedar.OrderManager.CreateOrders(ids.Take(1).ToList(), day, "zamestnanec4");
                // Both are asked to be removed; only the ordered one refuses, with one error.
                var errors = obedar.DailyMenuManager.RemoveMenuItems(ids, day);
                Assert.Equal(new[] { "Jedlo Objednané nemohlo byť odstránené z jedálneho lístka. Už naň existujú objednávky na daný deň." }, errors);
            }
            using (var manager = new MealManager())
            {
                Assert.Equal(new[] { "Objednané" }, manager.GetMealsInDailyMenu(day).Select(m => m.Name));
            }
        }

        [Fact]
        public void CreateOrdersRefusesAnInactiveMealARepeatedOrderAndAMealOffTheMenu()
        {
            DateTime day = DateTime.Today.AddDays(103);
            var ids = AddMealsToMenu(day, new MainMeal { Name = "Vyradené", Price = 3 }, new MainMeal { Name = "Dvakrát", Price = 3 });
            using (var obedar = new Managers.Obedar())
            {
                obedar.MealManager.Delete(obedar.MealManager.Get(ids[0]));
                obedar.SaveChanges();
                // The inactive meal is refused while the second is ordered.
                Assert.Equal(new[] { "Obed Vyradené nie je možné objednať. Nie je aktívny." }, obedar.OrderManager.CreateOrders(ids, day, "zamestnanec3"));
                // Ordering again refuses both; Skip(1) drops the inactive meal's message, leaving
                // the repeated-order one.
                Assert.Equal(new[] { "Obed Dvakrát nebolo možné objednať." }, obedar.OrderManager.CreateOrders(ids, day, "zamestnanec3").Skip(1));
                // Day 114 has no menu with this meal, and it is refused with the same message.
                Assert.Equal(new[] { "Obed Dvakrát nebolo možné objednať." }, obedar.OrderManager.CreateOrders(ids.Skip(1).ToList(), day.AddDays(10), "zamestnanec3"));
            }
        }

        [Fact]
        public void OrdersAreCancelledAndRestoredOnlyBeforeTheirDayAndProcessedOnce()
        {
            DateTime day = DateTime.Today.AddDays(104);
            var today = AddMealsToMenu(DateTime.Today, new MainMeal { Name = "Dnešné", Price = 3 });
            var later = AddMealsToMenu(day, new MainMeal { Name = "Neskoršie", Price = 3 });
            using (var manager = new OrderManager())
            {
                manager.CreateOrders(today, DateTime.Today, "zamestnanec6");
                manager.CreateOrders(later, day, "zamestnanec6");
                Order todays = manager.GetOrders(DateTime.Today, "zamestnanec6").Single(o => o.MenuItem.Meal.MealId == today[0]);
                Order laters = manager.GetOrders(day, "zamestnanec6").Single();
                // An order for today cannot be cancelled. A later one cancels once and restores
                // once, and each second try returns false.
                Assert.False(manager.Delete(todays));
                Assert.True(manager.Delete(laters));
                Assert.False(manager.Delete(laters));
                Assert.True(manager.Restore(laters));
                Assert.False(manager.Restore(laters));
                // Processing succeeds once; a second call on the same order returns false.
                Assert.True(manager.ProcessOrder(todays.OrderId));
                Assert.False(manager.ProcessOrder(todays.OrderId));
                Assert.Equal("Spracovaná", Order.GetStateDescription(todays.State));
            }
        }

        [Fact]
        public void MealsSortByTypeAndSlovakAlphabetAndNamesCompareIgnoringCase()
        {
            using (var obedar = new Managers.Obedar())
            {
                var byType = obedar.MealManager.GetMeals(MealManager.MealSort.TypeAsc).ToList();
                // Soups all come first: the run of leading soups equals the number of soups.
                Assert.True(byType.TakeWhile(m => m is Soup).Count() == byType.Count(m => m is Soup));
                var seeded = new[] { "Cesnaková", "Hovädzí tokáň", "Hŕstková polievka", "SETA DE POLLO", "Špenátová", "Údený syr", "Zemiaková" };
                // Seeded names in Slovak order, where "Hovädzí" precedes "Hŕstková" and "Š" sorts
                // after "S"; Distinct folds names that appear more than once.
                Assert.Equal(seeded, obedar.MealManager.GetMeals(MealManager.MealSort.NameAsc).Select(m => m.Name).Where(seeded.Contains).Distinct());
                // A lookup by the upper-case name finds the stored lower-case user.
                Assert.Equal("zamestnanec2", new UserManager().Get("ZAMESTNANEC2").UserName);
            }
            using (var manager = new MealManager())
            {
                // The lower-case "zemiak" finds both meals named "Zemiaková" on day 200, whose
                // menu no test fills.
                Assert.Equal(new[] { "Zemiaková", "Zemiaková" }, manager.GetMeals("", "zemiak", DateTime.Today.AddDays(200)).Select(m => m.Name));
            }
        }
    }
}
