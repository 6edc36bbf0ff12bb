/*
 * Returns StatisticsModel rows for a date range with an onlyActive flag, and SchedulerModel rows
 * for one date.
 */
using System;
using System.Collections.Generic;
using Obedar.Model;

namespace Obedar.Managers.Interfaces
{
    public interface IStatisticsManager
    {
        List<StatisticsModel> GetStatistics(DateTime fromD, DateTime toD, bool onlyActive);

        List<SchedulerModel> GetSchedulerStatistics(DateTime date);
    }
}
