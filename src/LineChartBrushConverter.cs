namespace CalUI
{
    using System.Windows;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System;

    using CalMAN_Workflow;

    [ValueConversion(typeof(SeriesBindingInfo), typeof(Brush))]
    public class LineChartBrushSeriesConverter : IValueConverter
    {
        #region converters

        /// <summary>
        /// Returns gray unless the value is an ISeriesColorInfo whose line brush is solid.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush brush = new SolidColorBrush(Colors.Gray);
            ISeriesColorInfo sbinfo = value as ISeriesColorInfo;

            if (sbinfo != null)
            {
                var brushInfo = sbinfo.GetBrush(null, ChartStyle.Lines);
                switch (brushInfo.BrushType)
                {
                    case BrushTypes.Solid:
                        SolidBrushInfo solidBrush = brushInfo as SolidBrushInfo;
                        brush = new SolidColorBrush(Util.GetWPF_Color(solidBrush.Color));
                        break;
                }
            }

            return brush;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only; binding back throws.
            throw new Exception("Not implemented");
        }

        #endregion
    }

    public class LineChartBrushConverter : IMultiValueConverter
    {
        #region converters

        /// <summary>
        /// values[0] is a drawn polyline and values[1] its LineChart. The series that contains the
        /// line supplies the colour. Only the first match is used, and gray is the fallback.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush brush = new SolidColorBrush(Colors.Gray);
            Polyline line = values[0] as Polyline;
            LogicalTreeHelper.GetParent(line);
            LineChart lc = values[1] as LineChart;

            if (lc != null && line != null)
            {
                Chart mi = lc.MainChart;

                for (int i = 0; i < mi.Series.Count; i++)
                {
                    FrameworkElement ser = mi.Series[i] as FrameworkElement;
                    if (ser != null && line.IsDescendantOf(ser) && ser.Tag is SeriesBindingInfo)
                    {
                        SeriesBindingInfo sbinfo = ser.Tag as SeriesBindingInfo;
                        // A matching series with no colour info keeps the gray default.
                        if (sbinfo.SeriesColorInfo == null)
                        {
                            break;
                        }
                        var brushInfo = sbinfo.SeriesColorInfo.GetBrush(null, ChartStyle.Lines);
                        switch (brushInfo.BrushType)
                        {
                            case BrushTypes.Solid:
                                brush = new SolidColorBrush();
                                SolidBrushInfo solidBrush = brushInfo as SolidBrushInfo;
                                (brush as SolidColorBrush).Color = Util.GetWPF_Color(solidBrush.Color);
                                break;
                            case BrushTypes.LinearGradient:
                                brush = new LinearGradientBrush();
                                brush = null;
                                break;
                        }
                        break;
                    }
                }
            }

            return brush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only; binding back throws.
            throw new Exception("Not implemented");
        }

        #endregion
    }
}
