/*
 * Supplies a brush for a measured data point under a given chart style.
 */
using Cal.CalIO;
using System.Windows.Media;
using CalMAN_Workflow;

namespace CalUI
{
    public interface ISeriesColorBindInfo
    {
        Brush GetBrush(MeasureDataPoint refPoint, ChartStyle chartStyle);
    }
}
