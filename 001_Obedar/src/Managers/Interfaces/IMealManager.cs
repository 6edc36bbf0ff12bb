/*
 * Meal contract: the DbSet, a query ordered by MealManager.MealSort, lookup by id, Create, and
 * Boolean-returning Delete and Restore.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Obedar.Model;

namespace Obedar.Managers.Interfaces
{
    public interface IMealManager
    {
        DbSet<Meal> GetMeals();

        IOrderedQueryable<Meal> GetMeals(MealManager.MealSort sort);

        Meal Get(int id);

        void Create(Meal meal);

        Boolean Delete(Meal meal);

        Boolean Restore(Meal meal);
    }
}
