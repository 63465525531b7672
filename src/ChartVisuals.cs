using System;
using System.Globalization;
using System.Windows.Data;

namespace CalUI
{
    /// <summary>
    /// The CIE 1931 xy chart of a CIE_ChartWindow: a line chart plotting y against x.
    /// </summary>
    public class CIE_Chart : LineChart
    {
    }

    /// <summary>
    /// Shows a chart axis at its own size (true) or hides it in no room (false).
    /// </summary>
    [ValueConversion(typeof(bool), typeof(double))]
    public class AxisBoolToWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && !(bool)value ? 0.0 : double.NaN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
