using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using CalAppPlatform;
using CalMAN_Workflow;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Converts the luma value to a different unit from the user specified one.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class UserLumaUnitConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            if (parameter == null)
                return DependencyProperty.UnsetValue;

            double lum = 0;
            
            // The number is parsed with the thread's current culture, not the culture argument, so
            // a decimal comma or point is read by the machine's settings. Null or unparsable input
            // gives UnsetValue, so the binding falls back to its FallbackValue or the target's
            // default.
            if (!double.TryParse(value.ToString(), out lum))
                return DependencyProperty.UnsetValue;

            Cal.CalIO.LumaUnits lumaUnit;
            // A parameter that names no LumaUnits member passes the number through unchanged and
            // treats it as nits.
            if (!AppUtility.EnumTryParse(parameter.ToString(), out lumaUnit))
                return lum;

            // The value is held in nits, so only the nits unit returns it untouched. Every other
            // parsed unit goes through ftL, and ConvertBack undoes it with Nits.
            if (lumaUnit == Cal.CalIO.LumaUnits.nits)
                return lum;

            //convert nits to the user's luma unit
            return Cal.CalIO.Formulas.ftL(lum);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            if (parameter == null)
                return DependencyProperty.UnsetValue;

            double lum = 0;
            
            // Same culture rule as Convert: the text typed by the user is parsed with the current
            // culture.
            if (!double.TryParse(value.ToString(), out lum))
                return DependencyProperty.UnsetValue;

            Cal.CalIO.LumaUnits lumaUnit;
            if (!AppUtility.EnumTryParse(parameter.ToString(), out lumaUnit))
                return lum;

            if (lumaUnit == Cal.CalIO.LumaUnits.nits)
                return lum;

            //convert the user's luma unit back to nits
            return Cal.CalIO.Formulas.Nits(lum);
        }

        #endregion
    }

    [ValueConversion(typeof(int), typeof(SolidColorBrush))]
    public class BitToColorParameterConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            if (parameter == null)
                return DependencyProperty.UnsetValue;

            byte colorValue;
            CalAppPlatform.GamutColor color;

            // byte.TryParse accepts only whole numbers from 0 to 255. "256", "-1" and "12.5" all
            // give UnsetValue rather than being clamped.
            if (!byte.TryParse(value.ToString(), out colorValue))
                return DependencyProperty.UnsetValue;

            // The parameter must name a GamutColor member. A colour outside Red, Green and Blue
            // reaches the default case and gives UnsetValue.
            if (!AppUtility.EnumTryParse(parameter.ToString(), out color))
                return DependencyProperty.UnsetValue;

            switch (color)
            {
                case CalAppPlatform.GamutColor.Red:
                    // The level fills one channel and the other two stay 0, so a level of 128 with
                    // Red gives an opaque brush of (128, 0, 0).
                    return new SolidColorBrush(Color.FromRgb(colorValue, 0, 0));
                case CalAppPlatform.GamutColor.Green:
                    return new SolidColorBrush(Color.FromRgb(0, colorValue, 0));
                case CalAppPlatform.GamutColor.Blue:
                    return new SolidColorBrush(Color.FromRgb(0, 0, colorValue));
                default:
                    return DependencyProperty.UnsetValue;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    } 

    /// <summary>
    /// Converts between object and grid length.  When the object is available, it will return
    /// the height based on the value sent in.  If none is sent in, "Auto" will be used.  If 
    /// the object is not available, the grid height will be "0".
    /// </summary>
    [ValueConversion(typeof(bool), typeof(GridLength))]
    public class EnabledRowToHeightConverter : IValueConverter
    {
        /// <summary>
        /// Method used to convert from System.object to System.windows.GridLength.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double parameterDouble;
            try
            {
                // Convert value object to a bool
                bool enabled = System.Convert.ToBoolean(value.ToString());

                // Seed the double with a known bad value.
                parameterDouble = Double.NaN;

                // IsVisible is false, don't show
                if (enabled == false)
                    return new GridLength(0);

                // Otherwise, default to "Auto"
                string parameterString = "";

                // If a parameter picked, check the string and convert to grid length.
                if (parameter != null)
                    parameterString = parameter.ToString();

                // If a valid length, return
                if (Double.TryParse(parameterString, out parameterDouble) == true)
                {
                    return new GridLength(parameterDouble);
                }
                // Return the input parameter
                else if (parameter is GridLength == true)
                {
                    return parameter;
                }

                //*** DEFAULT RETURN, return auto
                return GridLength.Auto;
            }
            // Something went wrong, return auto.
            catch
            {
                return GridLength.Auto;
            }
        }
        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts between object and grid length.  When the object is not enabled, returns 
    /// the default value entered (which should most likely be 0).
    /// </summary>
    [ValueConversion(typeof(bool), typeof(GridLength))]
    public class DisabledRowToHeightConverter : IValueConverter
    {
        /// <summary>
        /// Method used to convert from System.object to System.windows.GridLength.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double parameterDouble;
            try
            {
                // Convert value object to a bool
                bool enabled = !System.Convert.ToBoolean(value.ToString());

                // Seed the double with a known bad value.
                parameterDouble = Double.NaN;

                // Row is enabled, hide it.
                if (enabled == false)
                    return new GridLength(0);

                // If a parameter picked, check the string and convert to grid length.
                string parameterString = "";

                if (parameter != null)
                    parameterString = parameter.ToString();
                
                // If a valid length, return
                if (Double.TryParse(parameterString, out parameterDouble) == true)
                {
                    // "40" gives a length of 40. A parameter that neither parses nor is a GridLength gives
                    // UnsetValue, not Auto as in the enabled variant.
                    return new GridLength(parameterDouble);
                }
                // Return the input parameter
                else if (parameter is GridLength == true)
                {
                    return parameter;
                }


                //*** DEFAULT RETURN, returns unset value
                return DependencyProperty.UnsetValue;
            }
            // Something went wrong, return unset value.
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
   
    [ValueConversion(typeof(GammaFormulas?), typeof(bool))]
    public class HasGammaFormulaConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
             // The UnsetValue check comes before the cast. After it, a null value or one of
             // another type yields false because the "as" cast produces null.
             if (value == DependencyProperty.UnsetValue)
                 return DependencyProperty.UnsetValue;
    
             return (value as GammaFormulas?).HasValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           if (value == DependencyProperty.UnsetValue)
                 return DependencyProperty.UnsetValue;

            if (value.GetType() == typeof(bool))
            {
                // Any formula becomes true in Convert, but true always comes back as SimpleGamma.
                // A round trip therefore replaces the chosen formula with SimpleGamma, and false
                // clears it to null.
                if ((bool)value)
                    return Cal.CalIO.GammaFormulas.SimpleGamma;
                else
                    return null;
            }
            else if (value.GetType() == typeof(bool?))
            {
                if ((value as bool?) != null)
                {
                    if ((value as bool?).Value)
                        return Cal.CalIO.GammaFormulas.SimpleGamma;
                    else
                        return null;
                }
            }

            // A value of any other type, such as a string, leaves the source unchanged.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }

    [ValueConversion(typeof(CalMAN_Workflow.TextAlignment), typeof(System.Windows.TextAlignment))]
    public class TextAlignmentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CalMAN_Workflow.TextAlignment alignment;
            try
            {
                // Unboxing throws for null or for a value of another type, and either case falls
                // back to Left.
                alignment = (CalMAN_Workflow.TextAlignment)value;
            }
            catch
            {
                alignment = CalMAN_Workflow.TextAlignment.Left;
            }

            switch(alignment)
            {
                case CalMAN_Workflow.TextAlignment.Right:
                    return System.Windows.TextAlignment.Right;
                case CalMAN_Workflow.TextAlignment.Center:
                    return System.Windows.TextAlignment.Center;
                case CalMAN_Workflow.TextAlignment.Justify:
                    return System.Windows.TextAlignment.Justify;
                case CalMAN_Workflow.TextAlignment.Left:
                // Left and any unlisted value both map to Left, so adding a member to either enum
                // needs a case in both directions.
                default:
                    return System.Windows.TextAlignment.Left;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.TextAlignment alignPresentation;
            try
            {
                alignPresentation = (System.Windows.TextAlignment)value;
            }
            catch
            {
                alignPresentation = System.Windows.TextAlignment.Left;
            }

            switch(alignPresentation)
            {
                case System.Windows.TextAlignment.Left:
                    return CalMAN_Workflow.TextAlignment.Left;
                case System.Windows.TextAlignment.Right:
                    return CalMAN_Workflow.TextAlignment.Right;
                case System.Windows.TextAlignment.Center:
                    return CalMAN_Workflow.TextAlignment.Center;
                case System.Windows.TextAlignment.Justify:
                    return CalMAN_Workflow.TextAlignment.Justify;

            }
            // An out-of-range System.Windows value also ends as Left.
            return CalMAN_Workflow.TextAlignment.Left;
        }

        #endregion
    }
    
    /// <summary>
    /// The design grid drawn behind a workflow canvas: from whether the grid is shown and its
    /// spacing, a brush of grid lines, or none.
    /// </summary>
    public class DesignGridBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(values[0] is bool) || !(bool)values[0] || !(values[1] is double) || (double)values[1] <= 0)
                return null;
            double length = (double)values[1];
            var lines = new GeometryGroup();
            lines.Children.Add(new LineGeometry(new Point(0, 0), new Point(length, 0)));
            lines.Children.Add(new LineGeometry(new Point(0, 0), new Point(0, length)));
            var tile = new Rect(0, 0, length, length);
            return new DrawingBrush(new GeometryDrawing(null, new Pen(Brushes.LightGray, 1), lines))
            {
                TileMode = TileMode.Tile, Viewport = tile, ViewportUnits = BrushMappingMode.Absolute, Viewbox = tile, ViewboxUnits = BrushMappingMode.Absolute
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(DataGridHeadersVisibility), typeof(Visibility))]
    public class DataGridHeaderVisiblityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both the value and the parameter must be boxed DataGridHeadersVisibility values. A
            // plain string parameter from XAML fails the check, and the result is then always
            // Visible.
            if (value is DataGridHeadersVisibility)
            {
                DataGridHeadersVisibility gridHeaderValue = (DataGridHeadersVisibility)value;

                if (parameter is DataGridHeadersVisibility)
                {
                    switch ((DataGridHeadersVisibility)parameter)
                    {
                        // The parameter names the header kind being shown. All requires both kinds
                        // to be on, while Row or Column accepts either that kind or All.
                        case DataGridHeadersVisibility.All:
                            if (gridHeaderValue == DataGridHeadersVisibility.All)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        case DataGridHeadersVisibility.Row:
                            if (gridHeaderValue == DataGridHeadersVisibility.All ||
                                gridHeaderValue == DataGridHeadersVisibility.Row)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        case DataGridHeadersVisibility.Column:
                            if (gridHeaderValue == DataGridHeadersVisibility.All ||
                                gridHeaderValue == DataGridHeadersVisibility.Column)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        // A None parameter collapses the element whatever the grid's setting is.
                        case DataGridHeadersVisibility.None:
                            return Visibility.Collapsed;
                    }
                    
                }
            }
            // Any unmatched input, null included, shows the element.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    

    
  
    /// <summary>
    /// Converts any object to a double by parsing its text.  Returns 0 when the value
    /// is null or cannot be parsed.
    /// </summary>
    [ValueConversion(typeof(object), typeof(double))]
    public class ObjectToDouble : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unparsable input yields 0.0 rather than UnsetValue, so the target always
            // gets a number. TryParse sets the output to 0 on failure anyway.
            double returnValue = 0.0;
            if (value != null)
                double.TryParse(value.ToString(), out returnValue);

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always returns the string "error", whatever it is given.
            return "error";
        }

        #endregion
    }

    /// <summary>
    /// Converter for ellipse control to resize when clicked.  Receives a double size
    /// and draws out the square rect to resize the ellipse; defaults to 40 otherwise.
    /// </summary>
    public class IntToRectConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double passes. A boxed int such as 20 fails the "is double" test and
            // yields the 40 by 40 default.
            if (value is double == true)
            {
                // Width and height are both the value, so 25.0 gives Rect(0, 0, 25, 25), keeping
                // the ellipse circular.
                return new Rect(0, 0, (double)value, (double)value);
            }
            else
                return new Rect(0, 0, 40, 40);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "error";
        }

        #endregion
    }

}
