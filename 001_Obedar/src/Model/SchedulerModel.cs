/*
 * Plain holder that pairs a date and a meal with a count.
 */
using System;

namespace Obedar.Model
{
    public class SchedulerModel
    {
        public DateTime Date { get; set; }
        public Meal Meal { get; set; }
        public int Count { get; set; }
    }
}
