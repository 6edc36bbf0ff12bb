/*
 * Queries and changes meals: sorted and searched lists, date-aware lists checked against the daily
 * menu, and soft delete and restore through the State field. Create, Delete and Restore only
 * change entities tracked by the context, so a caller must call Save from the base for the changes
 * to persist.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Obedar.Model;

namespace Obedar.Managers
{
	public partial class MealManager
	{
		public DbSet<Meal> GetMeals()
		{
			return DatabaseContext.Meals;
		}

		/// <summary>
		/// Returns a query that has not run yet; an enum value with no case returns null.
		/// </summary>
		public IOrderedQueryable<Meal> GetMeals(MealSort sort)
		{
			switch (sort)
			{
				case MealSort.IdAsc:
					return GetMeals().OrderBy(a => a.MealId);
				case MealSort.IdDesc:
					return GetMeals().OrderByDescending(a => a.MealId);
				case MealSort.NameAsc:
					return GetMeals().OrderBy(a => a.Name);
				case MealSort.NameDesc:
					return GetMeals().OrderByDescending(a => a.Name);
				case MealSort.TypeAsc:
					// Sorts by whether the meal is a MainMeal, so ascending puts other meals
					// first, because false orders before true.
					return GetMeals().OrderBy(a => a is MainMeal);
				case MealSort.TypeDesc:
					return GetMeals().OrderByDescending(a => a is MainMeal);
				case MealSort.StateAsc:
					return GetMeals().OrderBy(a => a.State);
				case MealSort.StateDesc:
					return GetMeals().OrderByDescending(a => a.State);
				case MealSort.DescriptionAsc:
					return GetMeals().OrderBy(a => a.Description);
				case MealSort.DescriptionDesc:
					return GetMeals().OrderByDescending(a => a.Description);
				case MealSort.PriceAsc:
					return GetMeals().OrderBy(a => a.Price);
				case MealSort.PriceDesc:
					return GetMeals().OrderByDescending(a => a.Price);
				default:
					return null;
			}
		}

		public Meal Get(int id)
		{
			return this.DatabaseContext.Meals.FirstOrDefault(m => m.MealId == id);
		}

		/// <summary>
		/// Creates and adds meal to this.DatabaseContext.Meals
		/// </summary>
		/// <param name="meal"></param>
		public void Create(Meal meal)
		{
			if (meal == null)
			{
				throw new ArgumentNullException("meal");
			}

			this.DatabaseContext.Meals.Add(meal);
		}

		public Boolean Delete(Meal meal)
		{
			if (meal == null)
			{
				throw new ArgumentNullException("meal");
			}

			// Deletion is a soft delete: Active becomes Deleted, and false means the meal was not
			// active.
			if (meal.State == (int)MealState.Active)
			{
				meal.State = (int)MealState.Deleted;
				return true;
			}

			return false;
		}

		public Boolean Restore(Meal meal)
		{
			if (meal == null)
			{
				throw new ArgumentNullException("meal");
			}

			// Reverses Delete: Deleted becomes Active.
			if (meal.State == (int)MealState.Deleted)
			{
				meal.State = (int)MealState.Active;
				return true;
			}

			return false;
		}

		internal Meal Find(int id)
		{
			// DbSet.Find checks entities already tracked by the context before it queries the
			// database.
			return this.DatabaseContext.Meals.Find(id);
		}

		/// <summary>
		/// Members take integer values in declaration order, so NameAsc is 0 and IdDesc is 11.
		/// </summary>
		public enum MealSort
		{
			NameAsc,
			NameDesc,
			TypeAsc,
			TypeDesc,
			StateAsc,
			StateDesc,
			DescriptionAsc,
			DescriptionDesc,
			PriceAsc,
			PriceDesc,
			IdAsc,
			IdDesc
		}
		public IEnumerable<Meal> GetMeals(string sortExpression, string nameSearchString)
		{
			// An empty search string makes Contains match every name.
			if (string.IsNullOrWhiteSpace(nameSearchString))
			{
				nameSearchString = string.Empty;
			}

			// Results are always sorted by name, filtered by the search text and loaded into a
			// list.
			return this.DatabaseContext.Meals.OrderBy(m => m.Name).Where(mm => mm.Name.Contains(nameSearchString)).ToList();
		}
		public IEnumerable<Meal> GetMeals(string sortExpression, string nameSearchString, DateTime date)
		{
			return GetMeals(sortExpression, nameSearchString, date, false);
		}
		public IEnumerable<Meal> GetMeals(string sortExpression, string nameSearchString, DateTime date, bool allMeals)
		{
			if (string.IsNullOrWhiteSpace(nameSearchString))
			{
				nameSearchString = string.Empty;
			}

			// Only active meals are offered.
			IQueryable<Meal> meals = DatabaseContext.Meals.Where(m => m.State == (int)MealState.Active && m.Name.Contains(nameSearchString));
			if (allMeals)
			{
				return meals.ToList().OrderBy(m => m.Name).ToList();
			}

			// The menu is matched on the date part only, so any time of day in date is ignored.
			DailyMenu dmenu = DatabaseContext.DailyMenus.FirstOrDefault(d => d.Date == date.Date);
			if (dmenu == null)
			{
				return meals.ToList().OrderBy(m => m.Name).ToList();
			}
			else
			{
				// When the date has a menu, meals already on it are left out, so the list offers
				// only meals that can still be added; with allMeals set or no menu, every active
				// match is returned.
				return meals.Where(m => !m.MenuItems.Any(x => x.DailyMenu.Date == dmenu.Date)).OrderBy(m => m.Name).ToList();
			}
		}
		public IEnumerable<Meal> GetMealsInDailyMenu(DateTime date)
		{
			DailyMenu dailyMenu = this.DatabaseContext.DailyMenus.FirstOrDefault(dm => dm.Date == date.Date);
			if (dailyMenu != null)
			{
				// Returns the meal of each menu item; a date with no menu gives an empty list.
				return dailyMenu.MenuItems.Select(mi => mi.Meal).ToList();
			}

			return new List<Meal>();
		}
		public IEnumerable<Meal> GetMealsInDailyMenuByUser(DateTime date, string username)
		{

			DailyMenu dailyMenu = this.DatabaseContext.DailyMenus.FirstOrDefault(dm => dm.Date == date.Date);
			if (dailyMenu != null && username != null)
			{
				// Leaves out items the user has already ordered; a null username or a missing menu
				// gives an empty list.
				return dailyMenu.MenuItems.Where(mi => !mi.Orders.Any(o => o.User.UserName == username)).Select(mi => mi.Meal).ToList();
			}

			return new List<Meal>();
		}

		public Boolean ValidateMeal(Int32 id)
		{
			Meal meal = GetMeals().FirstOrDefault(m => m.MealId == id);
			// A meal is valid only when it exists and is active.
			if (meal != null && meal.State == (int)MealState.Active)
			{
				return true;
			}

			return false;
		}
	}
}
