/*
 * Contract to get or create the DailyMenu of a date and to remove its items by id, returning
 * strings.
 */
using System;
using System.Collections.Generic;
using Obedar.Model;

namespace Obedar.Managers.Interfaces
{
    public interface IDailyMenuManager
    {
        DailyMenu GetOrCreateDailyMenu(DateTime date);

        List<string> RemoveMenuItems(List<int> selectedIds, DateTime date);
    }
}
