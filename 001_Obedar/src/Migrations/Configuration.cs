/*
 * Seeds the database with sample data after migrations run: an administrator and seven employee
 * accounts, six main meals and four soups, daily menus for the next thirty days with every meal on
 * each, and orders for each employee on each menu. Each step first looks for existing rows, so a
 * second run mostly reuses what is stored. All steps share one context, and the users SeedUsers
 * adds are first written by the SaveChanges inside SeedMeals.
 */
namespace Obedar.Migrations
{
	using System;
	using System.Data.Entity.Migrations;
	using System.Collections.Generic;
	using System.Linq;
    using System.Data.Entity;
    using Obedar.Model;
    using Obedar.Security;
    using Obedar.Managers;

    internal sealed class Configuration : DbMigrationsConfiguration<ObedarContext>
	{
		public Configuration()
		{
			// With automatic migrations on, model changes reach the schema without a hand-written
			// migration class.
			AutomaticMigrationsEnabled = true;
		}

		protected override void Seed(ObedarContext context)
		{
			// The order matters: menu items need the meals, and orders need both the saved users
			// and the menus.
			SeedUsers(context);
			var mealIds = SeedMeals(context);
			SeedDailyMenusAndMenuItems(context);
			SeedOrders(context, mealIds);
		}

		/// <summary>
		/// Makes one CreateOrders call per employee per daily menu. Employees are the users whose
		/// name starts with zamestnanec, and menus come in the order the query returns them.
		/// </summary>
		private void SeedOrders(ObedarContext context, List<int> mealIds)
		{
			var employees = context.Users.Where(u => u.UserName.StartsWith("zamestnanec")).ToList();
			foreach (var employee in employees)
			{
				// The scenario restarts at 0 for each employee and cycles 0, 1, 2, 0. The first
				// menu gets ids 1, 2, 4, the second 6, 5, 1, the third 8, 7, and the fourth 1, 2,
				// 4 again.
				var scenario = 0;
				foreach (var dailyMenu in context.DailyMenus.ToList())
				{
					var ordersToCreateIds = new List<int>();
					
					if (scenario == 0)
					{
						ordersToCreateIds.Add(1);
						ordersToCreateIds.Add(2);
						ordersToCreateIds.Add(4);
						scenario = 1;
					}
					else if (scenario == 1)
					{
						ordersToCreateIds.Add(6);
						ordersToCreateIds.Add(5);
						ordersToCreateIds.Add(1);
						scenario = 2;
					}
					else if (scenario == 2)
					{
						ordersToCreateIds.Add(8);
						ordersToCreateIds.Add(7);
						scenario = 0;
					}

					// A new OrderManager is built and disposed for each call, and it is not handed
					// this context.
					using (var manager = new OrderManager())
					{
						manager.CreateOrders(ordersToCreateIds, dailyMenu.Date, employee.UserName);
					}
				}
			}
			
		}
        /// <summary>
        /// Creates menus for today and the next 29 days (30 in total) and adds one menu item per
        /// meal to each that has none yet.
        /// </summary>
        private void SeedDailyMenusAndMenuItems(ObedarContext context)
		{
			using (var manager = new DailyMenuManager(context))
			{
				for (int i = 0; i < 30; i++)
				{
					var dailyMenu = manager.GetOrCreateDailyMenu(DateTime.Now.Date.AddDays(i));
					// Menu items are added only to a menu that has none yet, so rerunning the seed
					// leaves the menus of overlapping days as they are.
					if (dailyMenu.MenuItems.Any())
						continue;
					foreach (var meal in context.Meals.ToList())
					{
						var menuItem = new MenuItem
						{
							Meal = meal,
							Orders = new HashSet<Order>()
						};

						dailyMenu.MenuItems.Add(menuItem);
						// Saving after each item writes it before the next one is added, so a
						// failure leaves the earlier items of that menu stored.
						context.SaveChanges();
					}
				}
				
			}
			
		}

		/// <summary>
		/// Builds six main meals and four soups, reusing a stored meal with the same name instead
		/// of a new one. It returns the ids of every meal in the table, not only these.
		/// </summary>
		private List<int> SeedMeals(ObedarContext context)
		{
			var meals = new List<Meal>();

            List<Tuple<string, string>> mainMeals = new List<Tuple<string, string>>
            {
                new Tuple<string,string>("Pečené bravčové",  "120g Pečené bravčové , 100g knedľa , kapusta"),
                new Tuple<string,string>("Zemiaková" , "0,33l Zemiaková polievka s pórom a vajcom"),
                new Tuple<string,string>("Bravčová roláda" , "Bravčová roláda, zemiakové pyré"),
                new Tuple<string,string>("Hovädzí tokáň" , "Hovädzí tokáň na šampiňónoch, dusená ryža"),
                new Tuple<string,string>("SETA DE POLLO" , "SETA DE POLLO , 150 g ryža, obloha"),
                new Tuple<string,string>("Údený syr" , "Údený syr v zemiakovom cestíčku, hranolky, tat. omáčka"),
            };
            List<Tuple<string, string>> soups = new List<Tuple<string, string>>
            {
                new Tuple<string,string>("Špenátová" , "0,33l Špenátová polievka s vajcom"),
                new Tuple<string,string>("Zemiaková" , "0,33l Zemiaková polievka s pórom a vajcom"),
                new Tuple<string,string>("Hŕstková polievka" , "0,33l Hŕstková polievka"),
                new Tuple<string,string>("Cesnaková" , "Cesnaková číra so syrom"),
            };
            foreach (var item in mainMeals)
            {
                
                // The lookup queries the database, so meals built earlier in this method but not
                // yet saved are not found.
                meals.Add(context.Meals.FirstOrDefault(m => m.Name == item.Item1) ?? new MainMeal()
                {
                    Name = item.Item1,
                    Description = item.Item2,
                    Price = 1,
                    State = (int)MealState.Active
                });
            }
            foreach (var item in soups)
            {
                meals.Add(context.Meals.FirstOrDefault(m => m.Name == item.Item1) ?? new Soup()
                {
                    Name = item.Item1,
                    Description = item.Item2,
                    Price = 1,
                    State = (int)MealState.Active
                });
            }

			// With no key expression, AddOrUpdate matches on MealId. New meals still have id 0 and
			// are inserted, while found ones are updated. This SaveChanges also writes the users
			// added by SeedUsers.
			context.Meals.AddOrUpdate(meals.ToArray());
            context.SaveChanges();
			var ids = context.Meals.Select(m => m.MealId).ToList();
			return ids;
		}

        /// <summary>
        /// Adds the administrator and zamestnanec0 through zamestnanec6, each only when no user of
        /// that name exists. It does not save; the next SaveChanges writes them.
        /// </summary>
        private void SeedUsers(ObedarContext context)
		{
		    if (context.Users.FirstOrDefault(u => u.UserName == "administrator") == null)
		    {
		        User admin = new User
		        {
		            UserName = "administrator",
		            PasswordHash = SecurityMethods.CreateHash("password",
		                SecurityMethods.HashAlgorithmType.SHA256),
		            Title = null,
		            Name = "Ján",
		            Surname = "Novák",
		            Mobile = "+421900000000",
		            LastPasswordChangeDate = DateTime.MinValue,
		            LastActivityDate = DateTime.MinValue,
		            CreationDate = DateTime.MinValue,
		            Email = "admin@obedar.example",
		            FailedLoginAttempts = 0,
		            IsApproved = true,
		            Role = (int) Membership.UserRoles.Administrator
		        };
		        context.Users.AddOrUpdate(admin);
		    }
		    // The index i sets each employee's user name, names, mail and RFIDTag; for example, i
		    // = 3 gives zamestnanec3 with tag 3.
		    for (int i = 0; i < 7; i++)
		    {
		        string zamestnanecName = "zamestnanec" + i;
                if (context.Users.FirstOrDefault(u => u.UserName == zamestnanecName) == null)
                {
		            User user = new User
		            {
		                UserName = "zamestnanec" + i,
		                PasswordHash = SecurityMethods.CreateHash("password",
		                    SecurityMethods.HashAlgorithmType.SHA256),
		                Title = null,
		                Name = "zamestnanec" + i,
		                Surname = "zamestnanec" + i,
		                Mobile = null,
		                LastPasswordChangeDate = DateTime.MinValue,
		                LastActivityDate = DateTime.MinValue,
		                CreationDate = DateTime.MinValue,
		                Email = "zamestnanec" + i + "@mail.sk",
		                FailedLoginAttempts = 0,
		                IsApproved = true,
                        RFIDTag = i.ToString(),
		                Role = (int) Membership.UserRoles.Employee
		            };
		            context.Users.AddOrUpdate(user);
		            
		        }
		    }
		}
    }
}
