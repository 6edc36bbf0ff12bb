/*
 * Supplies a date range to a statistics page and gives its statistics control the signed-in user.
 * From and To parse the query string on each access and keep their default when the value is
 * absent or malformed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Obedar.Managers;
using Obedar.Membership;
using Obedar.Parameters;

namespace Obedar
{
	public partial class History : Page, IDateRangeParam
	{
		public const string fromQuery = "from";
		public const string toQuery = "to";

		public DateTime From
		{
			get
			{
				DateTime dt = DateTime.Now.Date;
				// The default start is the first day of the current month.
				DateTime res = new DateTime(dt.Year, dt.Month, 1);

				if (Request[fromQuery] != null)
				{
					try
					{
						// A value not in d.M.yyyy form throws here and the exception is swallowed,
						// so the default stays.
						res = DateTime.ParseExact(Request.QueryString[fromQuery], "d.M.yyyy", CultureInfo.InvariantCulture);
					}
					catch (Exception) { }
				}

				return res;
			}
		}

		public DateTime To
		{
			get
			{
				// The default end is today, with no time part.
				DateTime res = DateTime.Now.Date;

				if (Request[toQuery] != null)
				{
					try
					{
						res = DateTime.ParseExact(Request.QueryString[toQuery], "d.M.yyyy", CultureInfo.InvariantCulture);
					}
					catch (Exception) { }
				}

				return res;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
		}
		protected void StatisticsControl_Init(object sender, EventArgs e)
		{
			string userName = MembershipManager.GetLoggedUserName(Page);
			// When no one is signed in, the control's User is left unset.
			if (userName != null)
			{
				using (UserManager manager = new UserManager())
				{
					this.StatisticsControl.User = manager.Get(userName);
				}
			}
		}
	}
}
