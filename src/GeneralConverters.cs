/*
 * Two WPF binding converters. DoubleToBoolConverter maps a double to a bool and back, with 1.0
 * meaning true. DisplayControlValueLookup combines a dictionary of current control values with a
 * list of dependencies into one bool, giving true whenever either input is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Cal.CalIO;
using System.Windows;

namespace CalUI
{
    [ValueConversion(typeof(Double), typeof(Boolean))]
    public class DoubleToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for exactly 1.0, so 0.999 gives false; a value that is not a boxed double
            // throws on the cast.
            return ((Double)value == 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Boolean)value) ? 1.0 : 0.0;
        }
    }


    public class DisplayControlValueLookup : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;
            // Needs exactly two values, the control dictionary first and then the dependency
            // array; anything else gives true.
            if (values == null || values.Length != 2)
            { return true; }

            Dictionary<string, DynamicControl> dict = values[0] as Dictionary<string, DynamicControl>;
            DisplayControlDependency[] dependencies = values[1] as DisplayControlDependency[];

            if (dict != null)
            {
                if (dependencies == null)
                {
                    result = true; //doesn't have tags, return true by default...
                }
                else
                {
                    // ANDs one term per dependency whose Key is in the dictionary: Enables when
                    // the control's Value equals d.Value, otherwise its negation. Keys not found
                    // are skipped. If A matches with Enables true, the result stays true; if B
                    // then fails to match with Enables true, the result becomes false.
                    foreach (DisplayControlDependency d in dependencies)
                    {
                        if (dict.ContainsKey(d.Key))
                        {
                            if (dict[d.Key].Value == d.Value)
                            {
                                result = result && d.Enables;
                            }
                            else
                            {
                                result = result && !d.Enables;
                            }
                        }
                    }
                }


            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

}
