using System;
using System.Globalization;
using System.Windows.Data;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// The text of a database column name (the parameter) in the database localizer (the first
    /// value); the name itself without a localizer. Further values only trigger a refresh.
    /// </summary>
    public class CustomerDBConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var localizer = values.Length > 0 ? values[0] as IDB_Localizer : null;
            return localizer == null ? parameter : localizer.Localize((string)parameter);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
