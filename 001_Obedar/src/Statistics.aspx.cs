/*
 * Code-behind whose Page_Load is empty, so the page adds no logic of its own.
 */
using System;
using System.Web.UI;

namespace Obedar
{
    public partial class Statistics : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
