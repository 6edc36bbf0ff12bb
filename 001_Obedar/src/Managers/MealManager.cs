/*
 * Constructors and full listing for meals; the parameterless form lets the base create and own a
 * context, and List loads every meal, deleted ones included.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Obedar.Managers.Interfaces;
using Obedar.Model;

namespace Obedar.Managers
{
	public partial class MealManager : ManagerBase, IMealManager
	{
		public MealManager() : this(null)
		{
		}

		public MealManager(ObedarContext db) : base(db)
		{
		}

		public IEnumerable<Meal> List()
		{
			return DatabaseContext.Meals.ToList();
		}
	}
}
