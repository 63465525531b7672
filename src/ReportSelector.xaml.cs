/*
 * Defines the report selector window, which only loads its markup, and a multi-value converter
 * that joins two boolean bindings with OR.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ReportSelector.xaml
    /// </summary>
    public partial class ReportSelector : Window
    {
        public ReportSelector()
        {
            InitializeComponent();
        }

    }

    public class CollectionToBoolConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both values must be booleans, and any other value throws at these casts. For
            // example, true and false give true, and only false and false give false.
            bool Value1 = (bool)value[0];
            bool Value2 = (bool)value[1];

            return (Value1 | Value2);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool ConvertedValue = (bool)value;
            // Going back, the single result is written to both sources, so false sets both to
            // false and true sets both to true.
            return new object[] { ConvertedValue, ConvertedValue };
        }
    }
}
