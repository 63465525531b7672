using System;
using System.Globalization;
using System.Windows.Data;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// The CIE 1931 xy chart of a CIE_ChartWindow: a line chart plotting y against x.
    /// </summary>
    public class CIE_Chart : LineChart
    {
    }

    /// <summary>
    /// The 3-D CIE chart of a CIE_3D_Window: its data, gamut, camera and outline, looking at the
    /// middle of the chart's lightness axis.
    /// </summary>
    public class CIE_3D_Chart : CIE_3D
    {
        public CIE_3D_Chart()
        {
            CameraCenter = new Point3D(0, 0, CIE_Type.Z_Axis_Range / 2);
            SetBinding(ThreeD_AxisPropInfoProperty, new Binding());
            SetBinding(TargetDataProperty, new Binding("Measurements"));
            SetBinding(MeasuredDataProperty, new Binding("Measurements"));
            SetBinding(OrientationProperty, new Binding("Camera"));
            SetBinding(GamutOutlineDataProperty, new Binding("Gamut"));
            SetBinding(GamutOutlineTypeProperty, new Binding("OutlineProp.OutlineType"));
            SetBinding(GamutOutlineComplexityProperty, new Binding("OutlineProp.OutlineComplexity"));
        }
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
