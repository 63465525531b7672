/*
 * Contract for charts that can be refreshed, titled and put into print mode.
 */
using System.Windows.Controls.DataVisualization.Charting;
using CalMAN_Workflow;

namespace CalUI
{
    public interface IChart
    {
        void Refresh();
        bool ShowTitle { get; set; }
        bool PrintMode { set; }
    }
}
