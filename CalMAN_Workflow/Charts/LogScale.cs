using System;
using System.Collections.Generic;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The range and ticks of a base-10 logarithmic chart axis.
    /// </summary>
    public static class LogScale
    {
        /// <summary>
        /// The range shown for the data's smallest and largest positive values (NaN when there are
        /// none): a set minimum or maximum above 0 is kept, else the data is widened to whole
        /// decades. Returns the ticks, one at each power of ten in the range (or its two ends).
        /// </summary>
        public static List<double> Fit(double dataMinimum, double dataMaximum, double? minimum, double? maximum, out double low, out double high)
        {
            if (double.IsNaN(dataMinimum))
            {
                dataMinimum = 1;
                dataMaximum = 10;
            }
            low = minimum > 0 ? minimum.Value : Math.Pow(10, Math.Floor(Math.Log10(dataMinimum)));
            high = maximum > 0 ? maximum.Value : Math.Pow(10, Math.Ceiling(Math.Log10(dataMaximum)));
            if (!(high > low))
            {
                high = low * 10;
            }
            var ticks = new List<double>();
            for (double power = Math.Ceiling(Math.Log10(low) - 1e-9); power <= Math.Log10(high) + 1e-9; power++)
            {
                ticks.Add(Math.Pow(10, power));
            }
            return ticks.Count > 0 ? ticks : new List<double> { low, high };
        }
    }
}
