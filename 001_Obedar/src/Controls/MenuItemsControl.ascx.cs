/*
 * User control showing the daily menu items for the hosting page's date, with its behavior chosen
 * by the page type. On Orders and LocalOrders it selects through GetMealsInDailyMenuByUser with
 * date and username and offers an order button. On Menus it selects through GetMealsInDailyMenu
 * with only the date and offers a delete button. Checked ids go to the order or menu manager. Any
 * returned error messages are shown in ResultDialog, and the whole page is then rebound.
 */
using Obedar.Membership;
using Obedar.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar.Controls
{
    public partial class MenuItemsControl : System.Web.UI.UserControl
    {
        public DateTime Date
        {
            get { return (Page as IDateParam).Date; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void OrderMenuItemsButton_Click(object sender, EventArgs e)
        {
            if ((Page is Orders) || (Page is LocalOrders))
            {
                List<Int32> mealIds = GetSelectedIds();
                List<String> errors = null;

                using (Managers.Obedar obedar = new Managers.Obedar())
                {
                    // Date.Date drops the time of day. SaveChanges runs whether or not errors were
                    // returned.
                    errors = obedar.OrderManager.CreateOrders(mealIds, Date.Date, MembershipManager.GetLoggedUserName(Page));

                    obedar.SaveChanges();
                }

                if (errors.Count > 0)
                {
                    ResultDialog.Title = "Chyba!";
                    // Errors become HTML lines, e.g. two messages a and b give a<br>b.
                    ResultDialog.Message = String.Join("<br>", errors);
                    ResultDialog.Visible = true;
                }

                // Page.DataBind rebinds every data-bound control on the page, so other lists, such
                // as orders on the same page, show the change too.
                Page.DataBind();
            }
        }

        protected void DeleteMenuItemsButton_Click(object sender, EventArgs e)
        {
            if (Page is Menus)
            {
                List<Int32> mealIds = GetSelectedIds();
                List<String> errors = null;

                using (Managers.Obedar obedar = new Managers.Obedar())
                {
                    errors = obedar.DailyMenuManager.RemoveMenuItems(mealIds, Date.Date);

                    obedar.SaveChanges();
                }

                if (errors.Count > 0)
                {
                    ResultDialog.Title = "Chyba!";
                    ResultDialog.Message = String.Join("<br>", errors);
                    ResultDialog.Visible = true;
                }

                Page.DataBind();
            }
        }

        /// <summary>
        /// Each item's second child must be a CheckBox whose Text is the id. Unchecked items and
        /// items without a checkbox there are skipped.
        /// </summary>
        private List<Int32> GetSelectedIds()
        {
            return MenuItemsListView.Items
                        .Where(a => (a.Controls[1] is CheckBox && (a.Controls[1] as CheckBox).Checked))
                        .Select(a => (a.Controls[1] as CheckBox))
                        .Select(b => Int32.Parse(b.Text))
                        .ToList();
        }

        /// <summary>
        /// On pages other than these three, the select method stays as the markup sets it.
        /// </summary>
        protected void MenuItemsObjectDataSource_Init(object sender, EventArgs e)
        {
            if (Page is Orders)
            {
                MenuItemsObjectDataSource.SelectMethod = "GetMealsInDailyMenuByUser";
            }
            else if (Page is LocalOrders)
            {
                MenuItemsObjectDataSource.SelectMethod = "GetMealsInDailyMenuByUser";
            }
            else if (Page is Menus)
            {
                MenuItemsObjectDataSource.SelectMethod = "GetMealsInDailyMenu";
            }
        }

        protected void MenuItemsObjectDataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            if (Page is Orders)
            {
                e.InputParameters.Add("date", Date);
                e.InputParameters.Add("username", MembershipManager.GetLoggedUserName(Page));
            }
            else if (Page is LocalOrders)
            {
                // Any date or username already in the parameter dictionary is removed first,
                // because Add throws when the key already exists.
                if (e.InputParameters["date"] != null)
                {
                    e.InputParameters.Remove("date");
                }

                if (e.InputParameters["username"] != null)
                {
                    e.InputParameters.Remove("username");
                }

                e.InputParameters.Add("date", Date);
                e.InputParameters.Add("username", MembershipManager.GetLoggedUserName(Page));
            }
            else if (Page is Menus)
            {
                e.InputParameters.Add("date", Date);
            }
        }

        /// <summary>
        /// The delete button is switched on only on Menus, and the order button below only on
        /// Orders and LocalOrders. Elsewhere they keep their markup visibility.
        /// </summary>
        protected void DeleteMenuItemsButton_Init(object sender, EventArgs e)
        {
            if (Page is Menus)
            {
                (sender as Control).Visible = true;
            }
        }

        protected void OrderMenuItemsButton_Init(object sender, EventArgs e)
        {
            if ((Page is Orders) || (Page is LocalOrders))
            {
                (sender as Control).Visible = true;
            }
        }

        private String GetTableCssClass()
        {
            if (Page is Menus)
            {
                return "TableMenuItems";
            }
            else if (Page is LocalOrders)
            {
                return "TableMenuItems";
            }
            else if (Page is Orders)
            {
                return "TableMenuItems";
            }

            return String.Empty;
        }

        protected void Panel1_Init(object sender, EventArgs e)
        {
            (sender as System.Web.UI.WebControls.Panel).CssClass = GetTableCssClass();
        }

    }
}
