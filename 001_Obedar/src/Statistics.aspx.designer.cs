namespace Obedar
{
    public partial class Statistics
    {
        protected global::Obedar.Controls.StatisticsControl StatisticsControl;
    }
}
