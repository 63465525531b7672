using System;
using System.Globalization;
using System.Windows.Data;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// The name of a quantity of the data (e.g. Target_Yn) as the language table gives it.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class DataNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : Localizer.LOC(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
