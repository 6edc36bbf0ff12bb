/*
 * Builds a plain-text list of today's meal orders from one disposable manager scope and emails it
 * to the supplier address read from app settings.
 */
using System;
using System.Configuration;
using System.Text;
using Obedar.Managers;
using Obedar.Email;

namespace Obedar.Scheduler
{
    class Program
    {
        static void Main(string[] args)
        {
            using (Obedar.Managers.Obedar obedar = new Obedar.Managers.Obedar())
            {
                // DateTime.Today has no time part, so the query and both date strings use midnight
                // of the current day.
                DateTime now = DateTime.Today;
                var entities = obedar.StatisticsManager.GetSchedulerStatistics(now);
                var stb = new StringBuilder();
                stb.Append("Zoznam objednaných jedál ku dňu: " +now.ToString("d.M.yyyy"));
                stb.AppendLine();
                stb.AppendLine("Dátum | Názov | Popis | Typ | POČET");
                foreach (var item in entities)
                {
                    // Each row follows the header's column order, with the count last.
                    stb.AppendLine(item.Date.ToString("d.M.yyyy") + " | " + item.Meal.Name +" | "+item.Meal.Description +" | "+ item.Meal.GetMealTypeString()  + " | POČET: " + item.Count);
                }

                // The mail is sent even when no rows were added, so an empty result still sends
                // the header alone.
                Obedar.Email.SendMail.Send(ConfigurationManager.AppSettings["SupplierCompanyEmail"], "Objednávky " + now.ToString("d.M.yyyy")+"; Example s.r.o.", stb.ToString());
            }


            // Runs after the using block, so its managers are already disposed; the process always
            // reports exit code 0, even when no meals were found.
            Environment.Exit(0);
        }
    }
}
