/*
 * Drives an ordering page where a user signs in with a tag read into a text box and picks a future
 * date on a calendar. Each load refreshes the signed-in or signed-out panels, binds data only on
 * the first load and keeps focus on the reader box. Tag input, logout and date choice all end with
 * a redirect, so the page reloads in its new state.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Obedar.Managers;
using Obedar.Membership;
using Obedar.Model;
using Obedar.Parameters;

namespace Obedar
{
	public partial class LocalOrders : Page, IDateParam
	{
		public const string dateQueryString = "date";

		private User user;

		public DateTime Date
		{
			get
			{
				// Defaults to tomorrow, and a parsed date of today or earlier is also moved to
				// tomorrow, so the page only ever targets future days.
				DateTime dt;
				dt = DateTime.Now.Date.AddDays(1);
				if (Request[dateQueryString] != null)
				{
					try
					{
						dt = DateTime.ParseExact(Request.QueryString[dateQueryString], "d.M.yyyy", CultureInfo.InvariantCulture);
						if (dt.Date <= DateTime.Now.Date)
						{
							dt = DateTime.Now.Date.AddDays(1);
						}
					}
					catch (Exception) { }
				}
				return dt;
			}
		}

		private void UpdateLabels()
		{
			string userName = string.Empty;
			string loggedUserName = MembershipManager.GetLoggedUserName(Page);
			User user = null;
			if (loggedUserName != null)
			{
				using (UserManager manager = new UserManager())
				{
					user = manager.Get(loggedUserName);
				}
			}
			if (user != null)
			{
				NotLoggedInPlaceHolder.Visible = false;
				LoggedInPlaceHolder.Visible = true;
				// A null Title leaves a leading space before the name.
				userName = (user.Title ?? string.Empty) + " " + user.Name + " " + user.Surname;
			}
			else
			{
				NotLoggedInPlaceHolder.Visible = true;
				LoggedInPlaceHolder.Visible = false;
			}

			NameLabel.Text = userName;
			LoggedInPlaceHolder.DataBind();
			NotLoggedInPlaceHolder.DataBind();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			UpdateLabels();
			if (!IsPostBack)
			{
				this.DataBind();
			}
			SetFocus();
		}
		protected void InputReader_TextChanged(object sender, EventArgs e)
		{
			string userName = MembershipManager.GetLoggedUserName(Page);
			using (MembershipManager manager = new MembershipManager())
			{
				if (userName != null)
				{
					// An unknown tag, or the signed-in user's own tag scanned again, logs that
					// user out; Redirect then ends the response, so the later lookup is not
					// reached.
					User cardUser = manager.GetUserByRFIDTag(InputReader.Text);
					if (cardUser == null || string.Compare(cardUser.UserName, userName) == 0)
					{
						LogoutUser_Click(sender, e);
					}
				}

				manager.GetUserByRFIDTag(InputReader.Text, true);

				LoggedInRedirect();
			}
		}


		private void SetFocus()
		{
			ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
			scriptManager.SetFocus(this.InputReader);
		}
		protected void LogoutUser_Click(object sender, EventArgs e)
		{
			Logout();


			LoggedInRedirect();
		}
		protected void Calendar1_Init(object sender, EventArgs e)
		{
			Calendar1.SelectedDate = Date;
		}
		private void Logout()
		{
			MembershipManager.Logout();
		}
		private void LoggedInRedirect()
		{
			// Redirect to refresh page.
			this.Response.Redirect("~/LocalOrders.aspx");
		}
		protected void Calendar1_SelectionChanged(object sender, EventArgs e)
		{
			// The date goes back through the query string in the same d.M.yyyy format that Date
			// parses.
			Response.Redirect("~/LocalOrders.aspx?date=" + Calendar1.SelectedDate.Date.ToString("d.M.yyyy"));
		}
		protected void Calendar1_DayRender(object sender, DayRenderEventArgs e)
		{
			// Matches the rule in Date: days before tomorrow cannot be picked.
			if (e.Day.Date < DateTime.Now.Date.AddDays(1))
			{
				e.Day.IsSelectable = false;
			}
		}
	}
}
