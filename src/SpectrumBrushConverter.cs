using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;

namespace CalUI
{
    /// <summary>
    /// Paints a chart Path with a spectrum gradient whose colour at each x position matches the
    /// wavelength the axis shows there. Expects values[2] to be the Path, values[3] the LinearAxis
    /// and values[4] the Chart.
    /// </summary>
    public class SpectrumBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Table from wavelength in nm to display colour in 10 nm steps. Each key becomes one
        /// gradient stop, so the keys must stay in ascending order for the stops to run left to
        /// right.
        /// </summary>
        private static readonly Dictionary<int, Color> nmLookUp = new Dictionary<int, Color>
        {
            {370, Color.FromRgb(0,0,0)},
            {380, Color.FromRgb(4,0,20)},
            {390, Color.FromRgb(12,0,40)},
            {400, Color.FromRgb(29,0,76)},
            {410, Color.FromRgb(53,0,130)},
            {420, Color.FromRgb(92,0,217)},
            {430, Color.FromRgb(127,0,255)},
            {440, Color.FromRgb(130,0,255)},
            {450, Color.FromRgb(107,0,255)},
            {460, Color.FromRgb(36,0,255)},
            {470, Color.FromRgb(0,53,255)},
            {480, Color.FromRgb(0,124,236)},
            {490, Color.FromRgb(0,166,179)},
            {500, Color.FromRgb(0,206,130)},
            {510, Color.FromRgb(0,249,72)},
            {520, Color.FromRgb(0,255,0)},
            {530, Color.FromRgb(0,255,0)},
            {540, Color.FromRgb(0,255,0)},
            {550, Color.FromRgb(0,255,0)},
            {560, Color.FromRgb(169,255,0)},
            {570, Color.FromRgb(255,255,0)},
            {580, Color.FromRgb(255,224,0)},
            {590, Color.FromRgb(255,175,0)},
            {600, Color.FromRgb(255,110,0)},
            {610, Color.FromRgb(255,0,0)},
            {620, Color.FromRgb(255,0,0)},
            {630, Color.FromRgb(255,0,0)},
            {640, Color.FromRgb(255,0,0)},
            {650, Color.FromRgb(226,0,0)},
            {660, Color.FromRgb(178,0,0)},
            {670, Color.FromRgb(133,0,0)},
            {680, Color.FromRgb(99,0,0)},
            {690, Color.FromRgb(70,0,0)},
            {700, Color.FromRgb(49,0,0)},
            {710, Color.FromRgb(34,0,0)},
            {720, Color.FromRgb(22,0,0)},
            {730, Color.FromRgb(13,0,0)},
            {740, Color.FromRgb(6,0,0)},
            {750, Color.FromRgb(3,0,0)},
            {760, Color.FromRgb(1,0,0)},
            {770, Color.FromRgb(1,0,0)},
            {780, Color.FromRgb(0,0,0)},
        };

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Wavelength range in nm assumed for the plot area when it is used to estimate the
            // shape's span.
            double minimum = 360.0;
            double maximum = 830.0;

            if ((values != null) && (values.Length >= 2))
            {
                try
                {
                    minimum = System.Convert.ToDouble(values[0]);
                    maximum = System.Convert.ToDouble(values[1]);
                }
                catch
                {
                    minimum = 360.0; // *** defaults
                    maximum = 830.0;
                }
            }
            
            var sender = values[2] as System.Windows.Shapes.Path;
            var x_axis = values[3] as LinearAxis;
            var chart = values[4] as Chart;
            var rect = VisualTreeHelper.GetContentBounds(sender);
            
            Grid plotArea = (Grid)chart.Template.FindName("PlotArea", chart);
            // Rough pixel-to-wavelength scale. For example, a 470 nm span across a 940 px plot
            // area gives 0.5 nm per pixel, so a left edge at 100 px maps to 360 + 50 = 410 nm.
            double spectralSpan = maximum - minimum;
            double visWidth = plotArea.ActualWidth;
            double nmScalar = spectralSpan / visWidth;

            double start_nm = Math.Round(rect.Left * nmScalar + minimum);
            double end_nm = Math.Round(rect.Right * nmScalar + minimum);

            // The axis's own mapping replaces the estimate above whenever it returns a value. The
            // estimate is only kept when the axis returns null for that pixel.
            var start = ((IRangeAxis)x_axis).GetValueAtPosition(new UnitValue(rect.Left, Unit.Pixels));
            var end = ((IRangeAxis)x_axis).GetValueAtPosition(new UnitValue(rect.Right, Unit.Pixels));

            if (start != null)
            {
                start_nm = (double)start;
            }

            if (end != null)
            {
                end_nm = (double)end;
            }

            // The gradient runs horizontally across the shape's own bounding box. An offset of 0
            // is the shape's left edge and 1 is its right edge.
            var newBrush = new LinearGradientBrush();
            newBrush.StartPoint = new Point(0, 0);
            newBrush.EndPoint = new Point(1, 0);
            newBrush.MappingMode = BrushMappingMode.RelativeToBoundingBox;
            newBrush.SpreadMethod = GradientSpreadMethod.Pad;
            // Every table entry is added, including those outside the shape's span. Their offsets
            // then fall below 0 or above 1, and the visible part of the gradient is interpolated
            // between them.
            foreach (var item in nmLookUp)
            {
                // For example, 500 nm on a shape spanning 400 to 600 nm gives offset 0.5.
                double idx = Percentage(item.Key, start_nm, end_nm);
                
                var stop = new GradientStop(item.Value, idx);
                newBrush.GradientStops.Add(stop);
            }

            return newBrush;
        }

        /// <summary>
        /// Position of a point within [min, max] as a fraction: 0 at min and 1 at max. The result
        /// is a double, so min == max yields Infinity or NaN rather than an exception.
        /// </summary>
        private static double Percentage(double point, double min, double max)
        {
            double sc = max - min;
            return (point - min) / sc;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Same spectrum gradient as SpectrumBrushConverter, but for a Polygon. Only stops that fall
    /// inside the shape are kept, and there is a fallback when too few of them remain.
    /// </summary>
    public class SpectrumBrushPolygonConverter : IMultiValueConverter
    {
        private static readonly Dictionary<int, Color> nmLookUp = new Dictionary<int, Color>
        {
            {370, Color.FromRgb(0,0,0)},
            {380, Color.FromRgb(4,0,20)},
            {390, Color.FromRgb(12,0,40)},
            {400, Color.FromRgb(29,0,76)},
            {410, Color.FromRgb(53,0,130)},
            {420, Color.FromRgb(92,0,217)},
            {430, Color.FromRgb(127,0,255)},
            {440, Color.FromRgb(130,0,255)},
            {450, Color.FromRgb(107,0,255)},
            {460, Color.FromRgb(36,0,255)},
            {470, Color.FromRgb(0,53,255)},
            {480, Color.FromRgb(0,124,236)},
            {490, Color.FromRgb(0,166,179)},
            {500, Color.FromRgb(0,206,130)},
            {510, Color.FromRgb(0,249,72)},
            {520, Color.FromRgb(0,255,0)},
            {530, Color.FromRgb(0,255,0)},
            {540, Color.FromRgb(0,255,0)},
            {550, Color.FromRgb(0,255,0)},
            {560, Color.FromRgb(169,255,0)},
            {570, Color.FromRgb(255,255,0)},
            {580, Color.FromRgb(255,224,0)},
            {590, Color.FromRgb(255,175,0)},
            {600, Color.FromRgb(255,110,0)},
            {610, Color.FromRgb(255,0,0)},
            {620, Color.FromRgb(255,0,0)},
            {630, Color.FromRgb(255,0,0)},
            {640, Color.FromRgb(255,0,0)},
            {650, Color.FromRgb(226,0,0)},
            {660, Color.FromRgb(178,0,0)},
            {670, Color.FromRgb(133,0,0)},
            {680, Color.FromRgb(99,0,0)},
            {690, Color.FromRgb(70,0,0)},
            {700, Color.FromRgb(49,0,0)},
            {710, Color.FromRgb(34,0,0)},
            {720, Color.FromRgb(22,0,0)},
            {730, Color.FromRgb(13,0,0)},
            {740, Color.FromRgb(6,0,0)},
            {750, Color.FromRgb(3,0,0)},
            {760, Color.FromRgb(1,0,0)},
            {770, Color.FromRgb(1,0,0)},
            {780, Color.FromRgb(0,0,0)},
        };

        /// <summary>
        /// Builds a spectral gradient brush for the span a <see cref="Polygon"/> covers on the wavelength axis
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double minimum = 360.0;
            double maximum = 830.0;

            if ((values != null) && (values.Length >= 2))
            {
                try
                {
                    minimum = System.Convert.ToDouble(values[0]);
                    maximum = System.Convert.ToDouble(values[1]);
                }
                catch
                {
                    minimum = 360.0; // *** defaults
                    maximum = 830.0;
                }
            }

            // Expects values[2] to be the Polygon, values[3] the LinearAxis and values[4] the
            // Chart.
            var sender = values[2] as Polygon;
            var x_axis = values[3] as LinearAxis;
            var chart = values[4] as Chart;
            var rect = VisualTreeHelper.GetContentBounds(sender);

            Grid plotArea = (Grid)chart.Template.FindName("PlotArea", chart);
            double spectralSpan = maximum - minimum;
            double visWidth = plotArea.ActualWidth;
            double nmScalar = spectralSpan / visWidth;

            // When both bounds edges are zero, the polygon is treated as spanning the whole
            // default range.
            double start_nm = minimum;
            double end_nm = maximum;

            // Pixel edges are only mapped to wavelengths when the polygon has a nonzero horizontal
            // position.
            if ((rect.Left != 0 || rect.Right != 0))
            {
                start_nm = Math.Round(rect.Left * nmScalar + minimum);
                end_nm = Math.Round(rect.Right * nmScalar + minimum);
                var start = ((IRangeAxis)x_axis).GetValueAtPosition(new UnitValue(rect.Left, Unit.Pixels));
                var end = ((IRangeAxis)x_axis).GetValueAtPosition(new UnitValue(rect.Right, Unit.Pixels));
                if (start != null)
                {
                    start_nm = (double)start;
                }

                if (end != null)
                {
                    end_nm = (double)end;
                }
            }

            var newBrush = new LinearGradientBrush();
            newBrush.StartPoint = new Point(0, 0);
            newBrush.EndPoint = new Point(1, 0);
            newBrush.MappingMode = BrushMappingMode.RelativeToBoundingBox;
            newBrush.SpreadMethod = GradientSpreadMethod.Pad;
            foreach (var item in nmLookUp)
            {
                double idx = Percentage(item.Key, start_nm, end_nm);
                // Only stops strictly inside the shape are kept, so every offset lies in (0, 1).
                // Stops exactly at the edges are dropped as well.
                if (0 < idx && idx < 1)
                {
                    var stop = new GradientStop(item.Value, idx);
                    newBrush.GradientStops.Add(stop);
                }
            }

            // A span narrower than about two table steps can hold fewer than two stops. In that
            // case the brush falls back to a two-stop gradient from the table colour nearest the
            // shape's start wavelength to the one nearest its end wavelength.
            if (newBrush.GradientStops.Count < 2)
            {
                newBrush.GradientStops.Clear();
                newBrush.GradientStops.Add(new GradientStop(nmLookUp.OrderBy(kv => Math.Abs(kv.Key - start_nm)).First().Value, 0));
                newBrush.GradientStops.Add(new GradientStop(nmLookUp.OrderBy(kv => Math.Abs(kv.Key - end_nm)).First().Value, 1));
            }

            return newBrush;
        }

        private static double Percentage(double point, double min, double max)
        {
            double sc = max - min;
            return (point - min) / sc;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Takes code value inputs and returns a <see cref="System.Windows.Media.SolidColorBrush"/> of the appropriate color
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class LevelsToBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of
        /// <see cref="T:System.Windows.Data.Binding" />
        /// .
        /// <see cref="F:System.Windows.Data.Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the
        /// <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Black is returned whenever the inputs are missing or cannot be parsed.
            var retVal = new SolidColorBrush(Colors.Black);

            // values[0..2] are the red, green and blue code levels. Optional values[3] and
            // values[4] are the normalisation flags.
            if (values != null && values.Length >= 3)
            {
                
                // Each level must parse as a ushort (0 to 65535) from its text form. Any channel
                // that fails to parse makes the whole swatch black.
                if (!ushort.TryParse(values[0].ToString(), out ushort rBit))
                {
                    return retVal;
                }

                if (!ushort.TryParse(values[1].ToString(), out ushort gBit))
                {
                    return retVal;
                }

                if (!ushort.TryParse(values[2].ToString(), out ushort bBit))
                {
                    return retVal;
                }

                // Defaults used when the flags are not supplied: unsigned-int normalisation is on
                // and EXR normalisation is off.
                bool isNormalizedUnsignedInt = true;
                bool isNormalizedEXR = false;

                // A flag that is present but does not parse is taken as true. For the EXR flag
                // this is the opposite of its default.
                if (values.Length >= 4 && !bool.TryParse(values[3].ToString(), out isNormalizedUnsignedInt))
                {
                    isNormalizedUnsignedInt = true;
                }

                if (values.Length >= 5 && !bool.TryParse(values[4].ToString(), out isNormalizedEXR))
                {
                    isNormalizedEXR = true;
                }

                // Each level is first turned into a fraction under the given normalisation. It is
                // then re-encoded with fixed flags (true, false) and cast to byte to get an 8-bit
                // screen colour.
                var rPct = Cal.CalIO.Utility.GetPercentActualFromBit(rBit, isNormalizedUnsignedInt, isNormalizedEXR);
                var gPct = Cal.CalIO.Utility.GetPercentActualFromBit(gBit, isNormalizedUnsignedInt, isNormalizedEXR);
                var bPct = Cal.CalIO.Utility.GetPercentActualFromBit(bBit, isNormalizedUnsignedInt, isNormalizedEXR);

                var r = (byte)Cal.CalIO.Utility.GetBitFromPercent(rPct, true, false);
                var g = (byte)Cal.CalIO.Utility.GetBitFromPercent(gPct, true, false);
                var b = (byte)Cal.CalIO.Utility.GetBitFromPercent(bPct, true, false);

                var brush =  Color.FromRgb(r,g,b);
                retVal = new SolidColorBrush(brush);
            }

            return retVal;
        }

        /// <summary>
        ///  Not implemented.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.Exception">Not implemented</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Filters levels to those shared by all displays or belonging to the given display
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class DisplayFilteredLevelsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of
        /// <see cref="T:System.Windows.Data.Binding" />
        /// .
        /// <see cref="F:System.Windows.Data.Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the
        /// <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is always a new list, even when nothing is filtered. It stays empty if
            // values[0] is not a sequence of CalLevels.
            var retVal = new List<Cal.CalIO.CalLevels>();
            try
            {
                var levelsSource = values[0] as IEnumerable<Cal.CalIO.CalLevels>;
                if (levelsSource != null)
                {
                    retVal = levelsSource.ToList();
                    // values[1] is the display ID to include. When it does not parse as an int,
                    // the list is returned unfiltered.
                    if (int.TryParse(values[1].ToString(),out int includedDisplayID))
                    {
                        // DisplayID 0 marks levels shared by every display, so they are always
                        // kept next to those of the chosen display.
                        retVal = retVal.Where((levels) => levels.LevelFamily.DisplayID == 0 || levels.LevelFamily.DisplayID == includedDisplayID).ToList();
                    }
                }
            }
            catch
            {
            }
            
            return retVal;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.Exception">Not implemented</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }

        #endregion
    }

    /// <summary>
    /// Returns the selected delta E value as formatted text
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class DeltaE_SelectorConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of
        /// <see cref="T:System.Windows.Data.Binding" />
        /// .
        /// <see cref="F:System.Windows.Data.Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the
        /// <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One decimal place. ToString(format) uses the current culture, so the decimal
            // separator follows the user's locale.
            var format = "0.0";
            // Expects exactly two values: the DeltaEs object and the ChartSubType selector. Any
            // other count gives empty text.
            if (values == null || values.Length != 2)
            {
                return string.Empty;
            }

            var dEs = values[0] as Cal.CalIO.DeltaEs;
            var selector = Cal.CalIO.ChartSubType.NONE;
            // Values that are not a ChartSubType, such as DependencyProperty.UnsetValue, leave the
            // selector at NONE, which produces empty text.
            if (values[1] is Cal.CalIO.ChartSubType)
            {
                selector = (Cal.CalIO.ChartSubType)values[1];
            }

            var str = string.Empty;
            if (dEs != null)
            {
                switch (selector)
                {
                    case Cal.CalIO.ChartSubType.dE_2000:
                        str = dEs.dE2000.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_ICTCP_240:
                        str = dEs.dE_ICtCp_240.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_ICTCP_720:
                        str = dEs.dE_ICtCp_720.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_94:
                        str = dEs.dE94.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_76_LUV:
                        str = dEs.dE76_LUV.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_76_LAB:
                        str = dEs.dE76_Lab.ToString(format);
                        break;
                    case Cal.CalIO.ChartSubType.dE_94_L:
                        str = dEs.dE94_L.ToString(format);
                        break;
                    // NONE and any subtype not listed here give an empty string.
                    default:
                        break;
                }
            }

            return str;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.Exception">Not implemented</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }

        #endregion
    }

    /// <summary>
    /// Combines boolean values into a <see cref="System.Windows.Visibility"/>
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class BooleanToVisibilityMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of
        /// <see cref="T:System.Windows.Data.Binding" />
        /// .
        /// <see cref="F:System.Windows.Data.Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the
        /// <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The optional parameter is a comma-separated list of expected booleans, for example
            // "True,False", matched to the bound values by position.
            string testBools = parameter as string;
            // A parameter that is not a string leaves testBools null. Split then throws, the
            // exception is caught, and the parameter-less rule below is used.
            if (null != parameter)
            {
                List<string> parameters = null;
                System.Windows.Visibility visibility = System.Windows.Visibility.Visible;
                try
                {
                    parameters = testBools.Split(new System.Char[] { ',' }).ToList();
                }
                catch
                {
                }

                if (null != parameters)
                {
                    // Bound values that are not bool, such as UnsetValue, are dropped before
                    // matching. The positions therefore refer only to the bool values.
                    var boolValues = values.OfType<bool>().ToList();
                    // When the number of bools differs from the number of expected entries, the
                    // element is Collapsed. Collapsed takes no layout space.
                    if (boolValues.Count != parameters.Count)
                    {
                        return System.Windows.Visibility.Collapsed;
                    }

                    for (int i = 0; i < boolValues.Count; i++)
                    {
                        bool result;
                        if (bool.TryParse(parameters[i], out result))
                        {
                            if (result == boolValues[i])
                            {
                                continue;
                            }
                            else
                            {
                                visibility = System.Windows.Visibility.Collapsed;
                                break;
                            }
                        }
                        else
                        {
                            // An entry that does not parse as a bool counts as a mismatch.
                            visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    }

                    return visibility;
                }
            }

            // Without a parameter, the element is Visible only when every bool value is true.
            // Non-bool values are ignored, so no bools at all also gives Visible. Otherwise it is
            // Hidden, which keeps its layout space, unlike the Collapsed returned above.
            return values.OfType<bool?>().All(b => b.HasValue && b.Value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
