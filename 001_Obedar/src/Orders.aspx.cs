/*
 * Shows one day picked on a calendar. The day lives only in the date query string, written as
 * d.M.yyyy, and reaches the page's controls through IDateParam. Choosing a day redirects to the
 * page with the new query string. Each first, non-postback load data-binds the whole page.
 */
using Obedar.Parameters;
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar
{
    public partial class Orders : Page, IDateParam
    {
        public const string dateQueryString = "date";

        /// <summary>
        /// Orders are only taken for future days, so tomorrow is the default and replaces today,
        /// a past day or an unparsable value.
        /// </summary>
        public DateTime Date
        {
            get
            {
                DateTime date = DateTime.Now.Date.AddDays(1);
                // Request's indexer also finds form and cookie values, but only the query-string
                // value is parsed. A value that ParseExact rejects throws into the empty catch.
                if (Request[dateQueryString] != null)
                {
                    try
                    {
                        date = DateTime.ParseExact(Request.QueryString[dateQueryString], "d.M.yyyy", CultureInfo.InvariantCulture);
                        if (date.Date <= DateTime.Now.Date)
                        {
                            date = DateTime.Now.Date.AddDays(1);
                        }
                    }
                    catch (Exception) { }
                }

                return date;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.DataBind();
            }
        }

        protected void Calendar1_Init(object sender, EventArgs e)
        {
            Calendar1.SelectedDate = Date;
        }

        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            Response.Redirect("~/Orders.aspx?date=" + Calendar1.SelectedDate.Date.ToString("d.M.yyyy"));
        }

        protected void Calendar1_DayRender(object sender, DayRenderEventArgs e)
        {
            // Keeps the calendar in step with Date's rule: today and earlier days cannot be
            // picked.
            if (e.Day.Date < DateTime.Now.Date.AddDays(1))
            {
                e.Day.IsSelectable = false;
            }
        }
    }
}
