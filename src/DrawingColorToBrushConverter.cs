/*
 * Turns a System.Drawing.Color into a WPF SolidColorBrush for one-way bindings; null or any other
 * value gives a transparent brush, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// A colour of the core (System.Drawing.Color) as a brush; anything else is transparent.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.Color), typeof(SolidColorBrush))]
    public class DrawingColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test rejects null and other types before the unboxing cast, so that cast
            // cannot throw.
            return value is System.Drawing.Color ? new SolidColorBrush(((System.Drawing.Color)value).GetWPF_Color()) : Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
