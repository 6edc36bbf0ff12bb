/*
 * Code-behind for a page where a user is identified by an RFID tag typed into InputReader. A tag
 * change looks the user up and assigns UserFromRFID. That assignment switches between the
 * logged-in and logged-out placeholders and rebinds OrdersControl, which reads the same user back
 * through ILoggedUserByCard to list and process that user's orders. Logout clears both the tag box
 * and the user. The embedded statistics are pinned to today and bound with only active orders.
 */
using Obedar.Controls;
using Obedar.Membership;
using Obedar.Model;
using Obedar.Parameters;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar
{
    public partial class Chef : Page, ILoggedUserByCard
    {
        /// <summary>
        /// A page object is created anew for each request, so this is null unless it was set during
        /// the current one.
        /// </summary>
        private User user;

        public User UserFromRFID
        {
            get { return user; }
            // OrdersControl.LoggedUser also writes here, so processing an order without a scanned
            // card can switch the page to that order's user.
            set
            {
                user = value;

                UpdateLabels();

                OrdersControl.DataBind();
            }
        }

        private void UpdateLabels()
        {
            String nameLabelText = String.Empty;

            if (user != null)
            {
                NotLoggedInPlaceHolder.Visible = false;
                LoggedInPlaceHolder.Visible = true;

                // A null Title becomes empty, so Name X and Surname Y give " X Y" with a leading
                // space.
                nameLabelText = (user.Title ?? String.Empty) + " " + user.Name + " " + user.Surname;
            }
            else
            {
                NotLoggedInPlaceHolder.Visible = true;
                LoggedInPlaceHolder.Visible = false;
            }

            NameLabel.Text = nameLabelText;

            LoggedInPlaceHolder.DataBind();
            NotLoggedInPlaceHolder.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void InputReader_TextChanged(object sender, EventArgs e)
        {
            ScriptManager current = System.Web.UI.ScriptManager.GetCurrent(this);

            // Focus goes back to the reader box so the next scan types into it.
            current.SetFocus(InputReader);
            
            using (MembershipManager manager = new MembershipManager())
            {
                UserFromRFID = manager.GetUserByRFIDTag(InputReader.Text);
            }

            OrdersControl.DataBind();
        }

        protected void LogoutUser_Click(object sender, EventArgs e)
        {
            // Clearing the box lets a later scan of the same tag register as a text change again.
            InputReader.Text = String.Empty;
            UserFromRFID = null;
        }

        /// <summary>
        /// Both date boxes get today in d.M.yyyy, the format StatisticsControl parses back, and are
        /// disabled so the range stays on today.
        /// </summary>
        protected void StatisticsControl_Init(object sender, EventArgs e)
        {
            StatisticsControl.DateFrom = DateTime.Now.Date;
            StatisticsControl.DateTo = DateTime.Now.Date;

            ((sender as Obedar.Controls.StatisticsControl).FindControl("DatePickerFrom") as TextBox).Text =
                DateTime.Now.Date.ToString("d.M.yyyy");

            ((sender as Obedar.Controls.StatisticsControl).FindControl("DatePickerTo") as TextBox).Text =
                DateTime.Now.Date.ToString("d.M.yyyy");

            ((sender as Obedar.Controls.StatisticsControl).FindControl("DatePickerFrom") as TextBox).Enabled = false;

            ((sender as Obedar.Controls.StatisticsControl).FindControl("DatePickerTo") as TextBox).Enabled = false;

            using (Managers.Obedar obedar = new Managers.Obedar())
            {
                StatisticsControl.SetDataSourceStatistics(obedar, true);
                StatisticsControl.DataBind();
            }
        }
    }
}
