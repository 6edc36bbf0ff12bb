/*
 * Reads, creates and trims the daily menu of a given day, keyed by the date part of a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using Obedar.Model;

namespace Obedar.Managers
{
	public partial class DailyMenuManager
	{
		public DbSet<DailyMenu> GetDailyMenus()
		{
			return this.DatabaseContext.DailyMenus;
		}
		public DailyMenu GetOrCreateDailyMenu(DateTime date)
		{
			// A missing menu is created with no items and saved at once, then read back from the
			// set before it is returned.
			DailyMenu dMenu = GetDailyMenus().FirstOrDefault(d => d.Date == date.Date);
			if (dMenu == null)
			{
				dMenu = new DailyMenu()
				{
					Date = date.Date,
					MenuItems = new HashSet<MenuItem>()
				};

				this.DatabaseContext.DailyMenus.Add(dMenu);
				this.DatabaseContext.SaveChanges();
			}

			return GetDailyMenus().First(d => d.Date == date.Date);
		}
		public List<string> RemoveMenuItems(List<int> selectedIds, DateTime date)
		{
			List<string> mandatoryMealNames = new List<string>();
			DailyMenu dMenu = this.GetOrCreateDailyMenu(date.Date);
			// Only items with no orders are removed. Items of selected meals that already have
			// orders stay, and each one yields a message naming its meal. A menu is created for
			// the date if none exists yet.
			var menuItemsToRemove = this.DatabaseContext.MenuItems.Where(mi => mi.DailyMenu.DailyMenuId == dMenu.DailyMenuId && selectedIds.Contains(mi.Meal.MealId) && mi.Orders.Count == 0);
			foreach (MenuItem menuItem in menuItemsToRemove)
			{
				this.DatabaseContext.MenuItems.Remove(menuItem);
			}
			foreach (var mealName in this.DatabaseContext.MenuItems.Where(mi => mi.DailyMenu.DailyMenuId == dMenu.DailyMenuId && selectedIds.Contains(mi.Meal.MealId) && mi.Orders.Count > 0).Select(m => m.Meal.Name).ToList())
			{
				mandatoryMealNames.Add(String.Format("Jedlo {0} nemohlo byť odstránené z jedálneho lístka. Už naň existujú objednávky na daný deň.", mealName));
			}
			this.DatabaseContext.SaveChanges();

			return mandatoryMealNames;
		}
	}
}
