/*
 * User control that shows either per-meal statistics or one user's orders over a date range. On
 * init it binds statistics for Chef with only active orders and for Statistics with all orders.
 * The update button reads both date boxes and then shows orders on History or statistics on the
 * other pages. Picking a user switches to that user's orders, and Back returns to statistics
 * through the update handler. Hide toggles which of the two lists is visible.
 */
using Obedar.Managers;
using Obedar.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI.WebControls;

namespace Obedar.Controls
{
    public partial class StatisticsControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// These are plain properties, not kept across requests. The dates are refreshed from the
        /// text boxes by UpdateDates.
        /// </summary>
        public User User { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                DataBind();
            }
        }

        /// <summary>
        /// The data source is set before base.OnInit raises the Init event, so handlers of that
        /// event can replace it with another date range.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                if (this.Page is Chef)
                {
                    SetDataSourceStatistics(obedar, true);
                }
                if (this.Page is Statistics)
                {
                    SetDataSourceStatistics(obedar, false);
                }
            }

            base.OnInit(e);
        }

        public void SetDataSourceStatistics(Managers.Obedar obedar, Boolean onlyActive)
        {
            StatisticsListView.DataSource = obedar.StatisticsManager.GetStatistics(DateFrom, DateTo, onlyActive);
        }

        private void SetDataSourceOrders(Managers.Obedar obedar)
        {
            // With no user the order list is hidden and given an empty list, so a later DataBind
            // still has a source.
            if (User == null)
            {
                OrdersListView.Visible = false;
                OrdersListView.DataSource = new List<Order>();
            }
            else
            {
                OrdersListView.DataSource = obedar.OrderManager.GetOrders(DateFrom, DateTo, User).ToList();
            }
        }

        protected void UpdateStatisticsData_Click(object sender, EventArgs e)
        {
            UpdateDates();

            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                if (this.Page is History)
                {
                    Hide(true);
                    SetDataSourceOrders(obedar);
                }
                if (this.Page is Statistics)
                {
                    Hide(false);
                    SetDataSourceStatistics(obedar, false);
                }
                if (this.Page is Chef)
                {
                    Hide(false);
                    SetDataSourceStatistics(obedar, true);
                }

                // A single DataBind binds whichever source the page type chose above.
                DataBind();
            }
        }

        /// <summary>
        /// Dates must match d.M.yyyy, where a day or month may have one or two digits. On a parse
        /// failure the previous values stay; if From parses but To fails, only DateFrom changes.
        /// </summary>
        private void UpdateDates()
        {
            String format = "d.M.yyyy";
            CultureInfo provider = CultureInfo.InvariantCulture;

            try
            {
                DateFrom = DateTime.ParseExact(DatePickerFrom.Text, format, provider);
                DateTo = DateTime.ParseExact(DatePickerTo.Text, format, provider);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        private void Hide(Boolean showOrders)
        {
            StatisticsListView.Visible = !showOrders;
            OrdersListView.Visible = showOrders;
        }

        protected String GetUserName(Int32 id)
        {
            using (UserManager userManager = new UserManager())
            {
                User user = userManager.Get(id);

                // A null Title concatenates as empty, leaving a leading space.
                return user.Title + " " + user.Name + " " + user.Surname;
            }
        }

        protected void SelectedUser_Command(object sender, CommandEventArgs e)
        {
            Hide(true);
            UpdateDates();

            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                // The command argument is the user id. Dates were parsed first so the orders use
                // the current range.
                User = obedar.UserManager.Get(Int32.Parse(e.CommandArgument.ToString()));

                SetDataSourceOrders(obedar);

                DataBind();
            }
        }

        /// <summary>
        /// Reusing the update handler rereads the dates and, on Statistics, switches back to the
        /// statistics list.
        /// </summary>
        protected void BackButton_Click(object sender, EventArgs e)
        {
            UpdateStatisticsData_Click(sender, e);
        }

        /// <summary>
        /// Back is hidden on History and Chef, which have no user drill-down to return from.
        /// </summary>
        protected void BackButton_Init(object sender, EventArgs e)
        {
            if (this.Page is History)
            {
                (sender as LinkButton).Visible = false;
            }

            if (this.Page is Chef)
            {
                (sender as LinkButton).Visible = false;
            }
        }

        protected void UpdateStatisticsData_Init(object sender, EventArgs e)
        {
            if (this.Page is Chef)
            {
                (sender as LinkButton).Text = "Sumarizácia objednávok";
            }
        }
    }
}
