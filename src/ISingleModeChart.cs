/*
 * Contract for charts that expose a settable row filter string.
 */
using CalMAN_Workflow;

namespace CalUI
{
    public interface ISingleModeChart
    {
        string RowFilter { get; set; }
    }
}
