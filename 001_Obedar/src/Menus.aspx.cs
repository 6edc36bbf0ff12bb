/*
 * Lets the user pick a future day for the menu, carrying the chosen day in the date query string
 * in d.M.yyyy form. Calendar1 takes its initial selection from the Date property during Init. A
 * new selection redirects with the date in that format. DayRender disables today and earlier days,
 * so only days that Date accepts can be clicked.
 */
using Obedar.Controls;
using Obedar.Parameters;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar
{
    public partial class Menus : Page, IDateParam
    {
        public const string dateQueryString = "date";

        /// <summary>
        /// Defaults to tomorrow. A date query value parsed as d.M.yyyy with the invariant culture
        /// replaces it, unless it is today or earlier. In that case an error dialog is shown and
        /// tomorrow is kept. An unparsable value also shows the dialog and keeps tomorrow. Each
        /// read repeats the parsing and can show the dialog again.
        /// </summary>
        public DateTime Date 
        {
            get
            {
                DateTime date = DateTime.Now.Date.AddDays(1);
                if(Request[dateQueryString] != null)
                {
                    try
                    {
                        string format = "d.M.yyyy";
                        var culture = System.Globalization.CultureInfo.InvariantCulture;

                        date = DateTime.ParseExact(Request.QueryString[dateQueryString], format, culture); 
                        if(date.Date <= DateTime.Now.Date) // Pre dnes a minulost neexistuje jedalny listok
                        {
                            ResultDialog.Title = "Chyba!";
                            ResultDialog.Message = "Minulé a dnešné jedálne lístky nie je možné meniť!";
                            ResultDialog.Visible = true;

                            date = DateTime.Now.Date.AddDays(1); // Prepisanie hodnoty parametra
                            ResultDialog.DataBind();
                        }
                    }
                    catch(Exception)
                    {
                        ResultDialog.Title = "Chyba!";
                        ResultDialog.Message = "Spracovanie požiadavku nebolo korektné.";
                        ResultDialog.Visible = true;
                        ResultDialog.DataBind();
                    }
                }

                return date;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Calendar1_Init(object sender, EventArgs e)
        {
            Calendar1.SelectedDate = this.Date;
        }

        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            // Uses the same d.M.yyyy format that Date parses, so the redirected request selects
            // this day.
            Response.Redirect("~/Menus.aspx?date=" + Calendar1.SelectedDate.Date.ToString("d.M.yyyy"));
        }
        protected void Calendar1_DayRender(object sender, DayRenderEventArgs e)
        {
            // Days before tomorrow cannot be selected, matching the rule that Date enforces on the
            // query string.
            if (e.Day.Date < DateTime.Now.Date.AddDays(1))
            {
                e.Day.IsSelectable = false;
            }
        }
    }
}
