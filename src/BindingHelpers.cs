/*
 * Two one-way WPF converters turn a bound boolean into chart axis settings by comparing it with a
 * boolean converter parameter. A match selects the left location or the Y orientation, and a
 * mismatch selects the bottom location or the X orientation. A missing or non-boolean parameter
 * counts as true and a non-boolean value as false, so with no parameter a true value maps to Left
 * or Y. ConvertBack throws, so neither converter supports two-way bindings.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.DataVisualization.Charting;

using CalMAN_Workflow;
using Cal.CalIO;

namespace CalUI
{
    [ValueConversion(typeof(bool), typeof(AxisLocation))]
    public class IsHorizontalAxisLocation : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool valueAsBool = false;
            bool parameterAsBool = false;
            try
            {
                parameterAsBool = (bool)parameter;
            }
            catch
            {
                parameterAsBool = true;
            }
            try
            {
                valueAsBool = (bool)value;
            }
            catch
            {
                valueAsBool = false;
            }

            // Example: value false with parameter false is a match and gives Left, while value
            // true with parameter false gives Bottom.
            return valueAsBool == parameterAsBool ? AxisLocation.Left : AxisLocation.Bottom;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(bool), typeof(AxisOrientation))]
    public class IsHorizontalOrientation : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool valueAsBool = false;
            bool parameterAsBool = false;
            try
            {
                parameterAsBool = (bool)parameter;
            }
            catch
            {
                parameterAsBool = true;
            }
            try
            {
                valueAsBool = (bool)value;
            }
            catch
            {
                valueAsBool = false;
            }

            // Same rule as the location converter: value true with no parameter gives Y, and value
            // false gives X.
            return valueAsBool == parameterAsBool ? AxisOrientation.Y : AxisOrientation.X;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
