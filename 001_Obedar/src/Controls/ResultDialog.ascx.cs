/*
 * Holds a title and two messages for binding, shown only on requests where a handler sets Visible.
 */
using System;

namespace Obedar.Controls
{
    public partial class ResultDialog : System.Web.UI.UserControl
    {
        public String Title { get; set; }

        public String Message { get; set; }

        public String Message2 { get; set; }

        protected override void OnInit(EventArgs e)
        {
            if (!IsPostBack)
            {
                Visible = false;
            }

            base.OnInit(e);
        }

        /// <summary>
        /// Postback event handlers run after Load, so hiding here leaves visible only a dialog that
        /// one of them turned on.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.DataBind();
            this.Visible = false;
        }
    }
}
