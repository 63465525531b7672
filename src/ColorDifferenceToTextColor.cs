/*
 * Chooses the text brush for a MeasureDataPoint as a one-way WPF value converter. The brush is
 * white unless the point's Target_Yn is above 0.35, in which case it is black.
 */
using Cal.CalIO;
using System;
using CalMAN_Workflow;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Media.Converters;

namespace CalUI
{
    [ValueConversion(typeof(MeasureDataPoint), typeof(SolidColorBrush))]
    public class ColorDifferenceToTextColor : IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush returnBrush = new SolidColorBrush(Colors.White);


            MeasureDataPoint obj = value as MeasureDataPoint;

            // Values that are null or are not a MeasureDataPoint keep the white brush. The
            // comparison is strict, so a Target_Yn of exactly 0.35 also stays white.
            if (obj != null && (obj.Target_Yn) > 0.35)
            {
                returnBrush = new SolidColorBrush(Colors.Black);
            }

            // Freezing makes the new brush immutable, which lets WPF share it without tracking
            // changes.
            returnBrush.Freeze();

            return returnBrush;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }
}
