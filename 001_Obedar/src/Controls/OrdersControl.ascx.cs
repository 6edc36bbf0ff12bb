/*
 * User control listing orders, whose buttons and parameters depend on the hosting page. On Orders
 * and LocalOrders it selects by the page date and the logged-in username, with LocalOrders also
 * passing allOrders. There it offers delete for active orders and restore for deleted ones. On
 * Chef it lists today's orders of the card user taken from the page through ILoggedUserByCard and
 * offers processing for active orders. Each command runs against a manager, saves only on success,
 * reports in ResultDialog and rebinds the list.
 */
using Obedar.Managers;
using Obedar.Model;
using Obedar.Parameters;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Obedar.Controls
{
    public partial class OrdersControl : System.Web.UI.UserControl
    {
        public DateTime Date
        {
            get { return (Page as IDateParam).Date; }
        }

        /// <summary>
        /// Bridges to a page implementing ILoggedUserByCard. Elsewhere the getter returns null and
        /// the setter does nothing. On Chef, setting it updates the page's labels and rebinds this
        /// control.
        /// </summary>
        public User LoggedUser
        {
            get
            {
                if (Page is ILoggedUserByCard)
                {
                    return (Page as ILoggedUserByCard).UserFromRFID;
                }

                return null;
            }
            set
            {
                if (Page is ILoggedUserByCard)
                {
                    (Page as ILoggedUserByCard).UserFromRFID = value;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected String GetStateDescription(Int32 state)
        {
            return Order.GetStateDescription(state);
        }

        protected void ManageOrderButton_Command(object sender, CommandEventArgs e)
        {
            String commandName = e.CommandName;
            String commandArg = (e.CommandArgument as String);

            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                // The command argument carries the order id as a string.
                Order order = obedar.OrderManager.Get(Convert.ToInt32(commandArg));

                // Changes are saved only when the manager reports success. The message reads the
                // meal name while the manager is still open.
                if (commandName == "Delete") // cancel
                {
                    if (obedar.OrderManager.Delete(order))
                    {
                        obedar.SaveChanges();

                        ResultDialog.Title = "Deaktivácia";
                        ResultDialog.Message = "Objednávka na jedlo: " + order.MenuItem.Meal.Name + " bola úspešne zrušená.";
                        ResultDialog.Message2 = "Objednávku je možné obnoviť";
                    }
                    else
                    {
                        ResultDialog.Title = "Deaktivácia";
                        ResultDialog.Message = "Objednávku nie je možné zrušiť.";
                    }

                    ResultDialog.Visible = true;
                }
                else if (commandName == "Restore")
                {
                    if (obedar.OrderManager.Restore(order))
                    {
                        obedar.SaveChanges();

                        ResultDialog.Title = "Obnova";
                        ResultDialog.Message = "Objednávka na jedlo: " + order.MenuItem.Meal.Name + " bola úspešne obnovená.";
                        ResultDialog.Message2 = String.Empty;
                    }
                    else
                    {
                        ResultDialog.Title = "Obnova";
                        ResultDialog.Message = "Obnova neprebehla úspešne.";
                    }

                    ResultDialog.Visible = true;
                }
                else if (commandName == "ProcessOrder")
                {
                    // Processing goes through ProcessOrderButton_Command, so this command name is
                    // rejected.
                    throw new NotSupportedException("Use new method: ProcessOrderButton_Command");
                }

                // On LocalOrders the result dialog is suppressed after any command.
                if (Page is LocalOrders)
                {
                    ResultDialog.Visible = false;
                }

                // Rebinding re-runs the select so the list shows the new order states.
                DataBind();
            }
        }

        protected void ProcessOrderButton_Command(object sender, CommandEventArgs e)
        {
            Int32 orderId = Convert.ToInt32(e.CommandArgument);

            // On failure only Title and Message2 are set for the dialog. The list is rebound
            // either way.
            if (!ProcessOrder(orderId))
            {
                ResultDialog.Title = "Vydanie jedla";
                ResultDialog.Message2 = "Nastala chyba pri výdaji jedla.";
                ResultDialog.Visible = true;
            }

            DataBind();
        }

        /// <summary>
        /// Uses its own ObedarContext and OrderManager instead of Managers.Obedar, and saves only
        /// when ProcessOrder succeeds. If no card user is set, the order's owner becomes
        /// LoggedUser. On Chef this switches the page to that user and lists their orders.
        /// </summary>
        private bool ProcessOrder(Int32 orderId)
        {
            ObedarContext context = new ObedarContext(true, false);

            Boolean success = false;

            using (OrderManager orderManager = new OrderManager(context))
            {
                success = orderManager.ProcessOrder(orderId);

                if (success)
                {
                    orderManager.Save();
                }

                if (LoggedUser == null)
                {
                    LoggedUser = orderManager.Get(orderId).User;
                }
            }

            return success;
        }

        protected void OrdersObjectDataSource_Init(object sender, EventArgs e)
        {
            if (Page is Orders || Page is LocalOrders || Page is Chef)
            {
                OrdersObjectDataSource.SelectMethod = "GetOrders";
            }
        }

        protected void OrdersObjectDataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            // Each page type sets its own parameters, and LocalOrders and Chef first remove
            // existing keys because Add throws on a duplicate key.
            if (Page is Orders)
            {
                e.InputParameters.Add("date", Date);
                e.InputParameters.Add("username", Membership.MembershipManager.GetLoggedUserName(Page));
            }
            else if (Page is LocalOrders)
            {
                if (e.InputParameters["date"] != null)
                {
                    e.InputParameters.Remove("date");
                }

                if (e.InputParameters["username"] != null)
                {
                    e.InputParameters.Remove("username");
                }

                if (e.InputParameters["allOrders"] != null)
                {
                    e.InputParameters.Remove("allOrders");
                }

                e.InputParameters.Add("date", Date);
                e.InputParameters.Add("username", Membership.MembershipManager.GetLoggedUserName(Page));
                e.InputParameters.Add("allOrders", true);
            }
            else if (Page is Chef)
            {
                if (e.InputParameters["date"] != null)
                {
                    e.InputParameters.Remove("date");
                }

                if (e.InputParameters["user"] != null)
                {
                    e.InputParameters.Remove("user");
                }

                // Chef always selects for the current moment rather than the page's Date, and
                // passes the card user, which may be null.
                e.InputParameters.Add("date", DateTime.Now);
                e.InputParameters.Add("user", LoggedUser);
            }
        }

        /// <summary>
        /// These predicates drive button visibility per row. For example, an Active order on Chef
        /// shows only the process button, while on Orders it shows only delete.
        /// </summary>
        protected bool DeleteOrderButton_Binding(Int32 state)
        {
            return ((Page is Orders || Page is LocalOrders) && (state == (int)Order.OrderState.Active));
        }

        protected bool RestoreOrderButton_Binding(Int32 state)
        {
            return ((Page is Orders || Page is LocalOrders) && (state == (int)Order.OrderState.Deleted));
        }

        protected bool ProcessOrderButton_Binding(Int32 state)
        {
            return (Page is Chef && (state == (int)Order.OrderState.Active));
        }

        private String GetTableCssClass()
        {
            if (Page is Chef)
            {
                return "TableOrdersChef";
            }
            else if (Page is Orders)
            {
                return "TableOrders";
            }
            else if (Page is LocalOrders)
            {
                return "TableOrders";
            }

            return String.Empty;
        }

        protected void Panel1_Init(object sender, EventArgs e)
        {
            (sender as System.Web.UI.WebControls.Panel).CssClass = GetTableCssClass();
        }

        /// <summary>
        /// The chef actions are switched on only on Chef. On other pages they keep their markup
        /// visibility.
        /// </summary>
        protected void ChefActionsPlaceHolder_Init(object sender, EventArgs e)
        {
            if (Page is Chef)
            {
                (sender as System.Web.UI.Control).Visible = true;
            }
        }
    }
}
