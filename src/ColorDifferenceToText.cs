/*
 * Multi-value converter that turns the per-channel difference between two System.Drawing.Color
 * values into text such as "R -9 G +24 B +48". It returns an empty string unless a third bound
 * value is true.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CalAppPlatform;

namespace CalUI
{
    //This class is used to make a text formatted delta string of the first color minus the second color.
    // => "R -9 G +24 B +48"
    public class ColorDifferenceToText : IMultiValueConverter
    {
        public Object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string returnVal = "";

            // Needs exactly three values with the third a boolean true; null, a wrong count or
            // false all give the empty string.
            if ((values != null && values.Length == 3) && values[2] is bool && (bool)values[2])
            {
                if (values[0] is System.Drawing.Color && values[1] is System.Drawing.Color)
                {
                    //Convert to display code values
                    System.Drawing.Color color1 = ((System.Drawing.Color)values[0]);
                    System.Drawing.Color color2 = ((System.Drawing.Color)values[1]);
                    // Arguments are passed swapped, so each channel is color1 minus color2, e.g.
                    // color1.R 100 and color2.R 109 give "R -9".
                    returnVal = @"R " + FormatDifference(color2.R, color1.R) + " G " + FormatDifference(color2.G, color1.G) + " B " + FormatDifference(color2.B, color1.B);
                }
            }
            return returnVal;
        }

        private string FormatDifference(int val1, int val2)
        {
            int delta = val2 - val1;
            string returnVal = delta.ToString();

            // Only positive deltas get an explicit plus sign; zero prints as "0" and negatives
            // keep their own minus sign.
            if (delta > 0)
            {
                returnVal = "+" + returnVal;
            }

            return returnVal;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; any back-conversion throws.
            throw new Exception("Not implemented");
        }
    }
}
