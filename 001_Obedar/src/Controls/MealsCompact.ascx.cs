/*
 * User control that lists meals for the hosting page's date and adds the checked ones to that
 * date's daily menu. The date comes from the page, which must implement IDateParam, and reaches
 * the data source as the "date" select parameter. After saving, the page reloads itself.
 */
using Obedar.Model;
using Obedar.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar.Controls
{
    public partial class MealsCompact : System.Web.UI.UserControl
    {
        public DateTime Date
        {
            get { return (Page as IDateParam).Date; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void AddMeals_Click(object sender, EventArgs e)
        {
            // Each list item's second child is read as a CheckBox whose Text holds a meal id.
            // Unchecked items and items without a checkbox there are skipped, and non-numeric text
            // makes Int32.Parse throw.
            Int32[] ids = MealsListView.Items
                        .Where(a => (a.Controls[1] is CheckBox && (a.Controls[1] as CheckBox).Checked))
                        .Select(a => (a.Controls[1] as CheckBox))
                        .Select(b => Int32.Parse(b.Text))
                        .ToArray();

            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                // The daily menu is created if none exists for the date, so new items always have
                // a menu to join.
                DailyMenu dailyMenu = obedar.DailyMenuManager.GetOrCreateDailyMenu(Date);
                Model.MenuItem menuItem = null;

                for (Int32 i = 0; i < ids.Length; i++)
                {
                    menuItem = new Model.MenuItem { Meal = obedar.MealManager.Get(ids[i]), Orders = new HashSet<Order>() };

                    dailyMenu.MenuItems.Add(menuItem);
                }

                // One SaveChanges commits all new menu items together.
                obedar.SaveChanges();
            }

            // Redirecting to the same URL reloads the page with a GET, so the list shows the new
            // menu and a browser refresh does not repeat the post.
            Response.Redirect(Request.RawUrl);
        }

        protected void MealsObjectDataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            e.InputParameters.Add("date", Date);
        }

        private String GetTableCssClass()
        {
            if (Page is Menus)
            {
                return "TableMealsCompact";
            }
            if (Page is Orders)
            {
                return "TableMealsCompact";
            }

            return String.Empty;
        }

        protected void Panel1_Init(object sender, EventArgs e)
        {
            (sender as System.Web.UI.WebControls.Panel).CssClass = GetTableCssClass();
        }
    }
}
