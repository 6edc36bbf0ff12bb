namespace Obedar.Controls
{
    public partial class StatisticsControl
    {
        protected global::System.Web.UI.WebControls.TextBox DatePickerFrom;

        protected global::System.Web.UI.WebControls.TextBox DatePickerTo;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::System.Web.UI.UpdatePanel UpdatePanelStatistics;

        protected global::System.Web.UI.WebControls.LinkButton UpdateStatisticsData;

        protected global::System.Web.UI.WebControls.LinkButton BackButton;

        protected global::System.Web.UI.WebControls.ListView StatisticsListView;

        protected global::System.Web.UI.WebControls.ListView OrdersListView;
    }
}
