/*
 * Order contract: lookup by id, creating orders from meal ids for a date and username with strings
 * returned, bool Delete and Restore, and a date-range query per user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obedar.Model;

namespace Obedar.Managers.Interfaces
{
    public interface IOrderManager
    {
        Order Get(int id);

        List<String> CreateOrders(List<int> selectedMealsIds, DateTime dateTime, String username);

        bool Delete(Order order);

        bool Restore(Order order);

        IQueryable<Order> GetOrders(DateTime dateFrom, DateTime dateTo, User user);
    }
}
