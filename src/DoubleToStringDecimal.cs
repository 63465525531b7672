/*
 * Formats a bound value as text with at most a given number of decimal places, taken from the
 * converter parameter and defaulting to one. ConvertBack does not parse text and returns a fixed
 * string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalUI
{
    [ValueConversion(typeof(object), typeof(string))]
    public class DoubleToStringDecimal : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = 0;
            if (value != null)
            {
                // On a failed parse TryParse sets val to 0, so unparsable input shows as "0".
                double.TryParse(value.ToString(), out val);
            }
            int decs = 1;
            if (parameter != null)
            {
                if (!int.TryParse(parameter.ToString(), out decs)) decs = 1;
            }


            // With parameter "2" the format is "0.##": 3.14159 gives "3.14" and 3 gives "3". Zero
            // or negative gives "0", a whole number. Formatting uses the current thread culture,
            // not the culture argument.
            string decStr = "0";
            if (decs > 0)
                decStr += ".";
            for (int i = 0; i < decs; i++)
            {
                decStr += "#";
            }

            return val.ToString(decStr);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "error";
        }
    }
}
