/*
 * Gives the PAUSE text for false or for any value that is not a bool, and the RESUME text for
 * true.
 */
using System;

using System.Windows.Data;
using CalAppPlatform;
using CalUI;

namespace CalUI
{
    [ValueConversion(typeof(Object), typeof(string))]
    public class PauseResumeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String result = "";
            bool paused = false;

            if (value is bool)
            {
                paused = (bool)value;
            }

            if (!paused)
            {
                result = Localizer.LOC("PAUSE");
            }
            else
            {
                result = Localizer.LOC("RESUME");
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the string "error" instead of throwing.
            return "error";
        }
    }
}
