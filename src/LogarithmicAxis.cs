using System;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// A numeric chart axis on a base-10 logarithmic scale with ticks at powers of ten; it shows
    /// only positive values.
    /// </summary>
    public class LogarithmicAxis : NumericAxis
    {
        protected override IEnumerable<double> Fit(double dataMinimum, double dataMaximum)
        {
            double low, high;
            List<double> ticks = LogScale.Fit(dataMinimum, dataMaximum, Minimum, Maximum, out low, out high);
            SetRange(low, high);
            return ticks;
        }

        protected override double Scale(double value)
        {
            return Math.Log10(value);
        }

        protected override double Unscale(double value)
        {
            return Math.Pow(10, value);
        }

        protected override bool CanPlot(double value)
        {
            return value > 0;
        }
    }
}
