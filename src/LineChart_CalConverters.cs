/*
 * Multi-value WPF binding converters that turn chart points into brushes, cut lists of gammas,
 * gamuts, sources, run types and displays down by their license tables, and compare bound values
 * for equality. Each class is stateless: a MultiBinding calls Convert with the bound values in
 * declaration order, and the code reads them by fixed position. The license converters share one
 * approach: read the item list from values[0] and the license object from values[1], then build a
 * new list of the items whose key the license object knows. Most converters turn bad input into a
 * fallback result (gray brush, empty or unfiltered list, false) instead of throwing, but the two
 * scatter converters do not catch exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using Cal.CalIO;
using CalMAN_Workflow;
using System.Globalization;
using System.Windows.Shapes;

namespace CalUI
{
    /// <summary>
    /// Picks the fill brush for a rectangle drawn inside a chart data point template, using the
    /// series' colour settings stored in the series Tag.
    /// </summary>
    public class RectangleChartBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Brush brush = null;

            // values[0] is the Rectangle itself; its TemplatedParent leads to the DataPoint and,
            // through it, to the series and the bound MeasureDataPoint.
            Rectangle rec = values[0] as Rectangle;

            if (rec != null)
            {
                var dataPoint = rec.TemplatedParent as DataPoint;

                if (dataPoint != null)
                {
                    var bindingInfo = dataPoint.ParentSeries.Tag as SeriesBindingInfo;

                    if (bindingInfo != null && bindingInfo.SeriesColorInfo != null)
                    {
                        // When DimBrush is set, the named brush is looked up in its dimmed form.
                        // Otherwise the colour comes from SeriesColorInfo for this particular
                        // MeasureDataPoint and the series display type, and Util.GetBrush turns it
                        // into a Brush.
                        if (bindingInfo.SeriesColorInfo.DimBrush)
                        {
                            brush = LineChart.GetBrushColorOnName(rec, bindingInfo.SeriesColorInfo.DimBrush);
                        }
                        else
                        {
                            MeasureDataPoint currentMDP = dataPoint.DataContext as MeasureDataPoint;

                            brush = Util.GetBrush(bindingInfo.SeriesColorInfo.GetBrush(currentMDP, bindingInfo.SeriesDisplayType));
                        }
                    }
                }

                // Covers a point without SeriesBindingInfo or colour info, or a lookup that
                // returned null: the rectangle's named brush is used undimmed.
                if (brush == null)
                {
                    brush = LineChart.GetBrushColorOnName(rec, false);
                }
            }

            // Gray is the final fallback, for example when values[0] is not a Rectangle or every
            // lookup returned null.
            if (brush == null)
            {
                brush = new SolidColorBrush(Colors.Gray);
            }

            return brush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Colours a scatter point from the RGB components stored on its MeasureDataPoint, and uses
    /// gray when no point data is available.
    /// </summary>
    public class ScatterPointBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = new SolidColorBrush(Colors.Gray);

            Grid gridPointStyle = values[0] as Grid;

            if (gridPointStyle != null)
            {
                // These are hard casts. A Grid whose templated parent is not a ScatterDataPoint
                // throws here, and nothing in this method catches it.
                ScatterDataPoint scatterPoint = (ScatterDataPoint)gridPointStyle.TemplatedParent;
                MeasureDataPoint mdp = (MeasureDataPoint)scatterPoint.DataContext;
                if (mdp != null)
                {
                    // Each component goes straight into Color.FromRgb, so (255, 0, 0) gives opaque
                    // red.
                    brush = new SolidColorBrush(Color.FromRgb(mdp.PC_Red, mdp.PC_Green, mdp.PC_Blue));
                }
            }

            // Freezing makes the brush immutable, so WPF can share it without change tracking. The
            // gray default is frozen too.
            brush.Freeze();
            return brush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Does the same work as ScatterPointBrushConverter and returns the same gray or point-colour
    /// brush.
    /// </summary>
    public class ScatterPointVisiblityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = new SolidColorBrush(Colors.Gray);

            Grid gridPointStyle = values[0] as Grid;

            if (gridPointStyle != null)
            {
                ScatterDataPoint scatterPoint = (ScatterDataPoint)gridPointStyle.TemplatedParent;
                MeasureDataPoint mdp = (MeasureDataPoint)scatterPoint.DataContext;
                if (mdp != null)
                {
                    brush = new SolidColorBrush(Color.FromRgb(mdp.PC_Red, mdp.PC_Green, mdp.PC_Blue));
                }
            }

            brush.Freeze();
            return brush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Narrows a gamma array (values[0]) to the entries that GammaLicenses (values[1]) lists as
    /// enabled.
    /// </summary>
    public class LicenseGammaConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            GammaFormulas?[] realGammaValue = new GammaFormulas?[] { };
            // If any binding source is still unresolved, the method returns an empty array at
            // once.
            foreach (var value in values)
            {
                if (value == System.Windows.DependencyProperty.UnsetValue)
                {
                    return realGammaValue;
                }
            }
            try
            {
                // This is an exact runtime type check, so other collection types such as
                // List<GammaFormulas> match neither branch and produce an empty result.
                if (values[0].GetType() == typeof(GammaFormulas?[])) //cast nullable gamma array if that's the type
                {
                    realGammaValue = values[0] as GammaFormulas?[];
                }
                else if (values[0].GetType() == typeof(GammaFormulas[])) //cast gamma array if that's the type
                {
                    // Lifts each plain enum value to its nullable form so both input shapes are
                    // filtered the same way.
                    realGammaValue = (values[0] as GammaFormulas[]).Select<GammaFormulas, GammaFormulas?>(gamma => gamma).ToArray();
                }
                else
                {
                    return realGammaValue; //none of the types matched, something wrong
                }
                var gammaLicenses = values[1] as GammaLicenses;

                // With no license object, the full array comes back unfiltered, null entries
                // included.
                if (gammaLicenses == null) //nobody set the license stuff, we're all good
                {
                    return realGammaValue;
                }

                var resultGamma = new List<GammaFormulas?>();
                // An entry is kept only if it is non-null, its int value is a key in
                // LicensedGammas, and that license is Enabled. For example, [A, null, B] with only
                // A enabled gives [A].
                foreach (GammaFormulas? gamma in realGammaValue)
                {
                    if (gamma != null && gammaLicenses.LicensedGammas.ContainsKey((int)gamma) && gammaLicenses.LicensedGammas[(int)gamma].Enabled)
                        resultGamma.Add(gamma);
                }
                return resultGamma.ToArray();
            }
            catch
            {
                // Returns whatever realGammaValue holds when the failure happens: empty before the
                // input cast, or the full unfiltered array after it.
                return realGammaValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Filters gamuts by license. values[0] is a gamut list or a single gamut, values[1] is
    /// GamutLicenses, and values[2] is a bool that controls whether editable gamuts are shown.
    /// </summary>
    public class LicenseGamutConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IList<CalGamut> gamuts = new List<CalGamut>();
            foreach (var value in values)
            {
                if (value == System.Windows.DependencyProperty.UnsetValue)
                {
                    return gamuts;
                }
            }
            try
            {
                // If values[0] is neither a list nor a single CalGamut, gamuts stays the empty
                // list and the result is empty.
                if (values[0] is IList<CalGamut>)
                {
                    gamuts = values[0] as IList<CalGamut>;
                }
                if (values[0] is CalGamut)
                {
                    gamuts = new List<CalGamut>() { values[0] as CalGamut };
                }
                var gamutLicenses = values[1] as GamutLicenses;
                // This unboxing runs before the null-license check, so a non-bool third value
                // jumps to the catch and returns gamuts unfiltered.
                var showDisable = (bool)values[2];
                if (gamutLicenses == null) //nobody set the license.
                {
                    return gamuts;
                }

                var gamutResult = new List<CalGamut>();
                foreach (var tempGamut in gamuts)
                {
                    // Editable gamuts skip the license lookup entirely. They appear only when
                    // showDisable is true.
                    if (tempGamut.Editable)
                    {
                        if (showDisable)
                            gamutResult.Add(tempGamut);
                        continue;
                    }
                    //the measured gamut can't be edited, so we have to query for it separately
                    if (tempGamut.IsDolbyVision)
                    {
                        var theotherGamut = gamutLicenses.LicensedGamuts.Values.FirstOrDefault(GamutLicense => GamutLicense.Key == "DolbyVision");
                        if (theotherGamut != null && theotherGamut.Enabled)
                        gamutResult.Add(tempGamut);
                        continue;
                    }
                    // Any other gamut needs a license value with the same Key that is Enabled. The
                    // first matching value decides.
                    var actualGamut = gamutLicenses.LicensedGamuts.Values.FirstOrDefault(GamutLicense => GamutLicense.Key == tempGamut.Key);
                    if (actualGamut != null && actualGamut.Enabled)
                    {
                        gamutResult.Add(tempGamut);
                    }
                }
                gamuts = gamutResult.ToArray();
            }
            catch
            {
                return gamuts;
            }
            return gamuts;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Keeps the sources in values[0] whose SourceKey matches the Key of any entry in
    /// SourceLicenses (values[1]). The license's Enabled flag is not read here.
    /// </summary>
    public class LicenseSourcesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var realSources = values[0] as List<SourceInitObjectWrapper>;
                var sourceLicenses = values[1] as SourceLicenses;

                var sourceResult = new List<SourceInitObjectWrapper>();
                // A null source list or a null license object throws inside this loop, and the
                // catch then returns a new empty list.
                foreach (var tempSource in realSources)
                {
                    if (sourceLicenses.LicensedSources.Values.FirstOrDefault(SourceLicense => SourceLicense.Key == tempSource.SourceInit.SourceKey) != null)
                        sourceResult.Add(tempSource);
                }

                return sourceResult;
            }
            catch
            {
                return new List<SourceInitObjectWrapper>();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Filters run types with the opposite default to the other license converters: a run type with
    /// no license entry is kept, and one with an entry is kept only if Enabled. For example, [A, B,
    /// C] with {A: enabled, B: disabled} gives [A, C].
    /// </summary>
    public class LicenseRunTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IList<RunType> runTypes = new RunType[] { };
            foreach (var value in values)
            {
                if (value == System.Windows.DependencyProperty.UnsetValue)
                {
                    return runTypes;
                }
            }
            try
            {
                // If values[0] is not an IList<RunType>, runTypes becomes null and the loop below
                // throws.
                runTypes = values[0] as IList<RunType>;
                var runTypeLicenses = values[1] as RunTypeLicenses;

                var resultRunTypes = new List<RunType>();
                foreach (var runType in runTypes)
                {
                    if (runTypeLicenses.LicensedRunTypes.ContainsKey(runType))
                    {
                        if (runTypeLicenses.LicensedRunTypes[runType].Enabled)
                        {
                            resultRunTypes.Add(runType);
                        }
                    }
                    else
                    {
                        resultRunTypes.Add(runType);
                    }
                }
                return resultRunTypes.ToArray();
            }
            catch
            {
                // Returns runTypes as it was assigned above. So a missing RunTypeLicenses gives
                // the unfiltered list, because the null dereference happens on the first element.
                return runTypes;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Keeps the displays in values[0] whose DisplayKey matches the Key of a DisplayLicenses entry
    /// in values[1]. A null display list gives an empty list.
    /// </summary>
    public class LicenseDisplaysConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var realDisplays = values[0] as List<DisplayInitObjectWrapper>;
                var displayLicenses = values[1] as DisplayLicenses;

                var displayResult = new List<DisplayInitObjectWrapper>();
                if (realDisplays != null)
                {
                    foreach (var tempDisplay in realDisplays)
                    {
                        if (displayLicenses.LicensedDisplays.Values.FirstOrDefault(DisplayLicense => DisplayLicense.Key == tempDisplay.DisplayInitObject.DisplayKey) != null)
                            displayResult.Add(tempDisplay);
                    }
                }

                return displayResult;
            }
            catch
            {
                return new System.Array[] { };
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Returns true when every bound value is a boxed int equal to the first one. For example, (3,
    /// 3, 3) gives true and (3, 3, 4) gives false.
    /// </summary>
    public class IntegersMatchToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null) return false;
                // Fewer than two values counts as a match, so a single value or none at all gives
                // true.
                if (values.Length < 2) return true;
                // The (int) unboxing needs an exact boxed int. A boxed long or a string throws,
                // and the catch turns that into false.
                int previousInt;
                if (values[0] != System.Windows.DependencyProperty.UnsetValue)
                    previousInt = (int)values[0];
                else
                    return false;

                for (int i = 1; i < values.Length; i++)
                {
                    // An unresolved value anywhere in the list counts as a mismatch.
                    if (values[i] != System.Windows.DependencyProperty.UnsetValue)
                    {
                        if (previousInt == (int)values[i])
                            continue;
                        else
                            return false;
                    }
                    else return false;
                }
                return true;
            }
            catch { return false; }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Gives the visibility form of IntegersMatchToBoolConverter: Collapsed when all ints match,
    /// and Visible on any mismatch, unresolved value, null array or cast failure.
    /// </summary>
    public class IntegersNotMatchToVisiblityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null) return Visibility.Visible;
                // Fewer than two values counts as all matching, so the element is collapsed.
                if (values.Length < 2) return Visibility.Collapsed;
                int previousInt;
                if (values[0] != System.Windows.DependencyProperty.UnsetValue)
                    previousInt = (int)values[0];
                else
                    return Visibility.Visible;

                for (int i = 1; i < values.Length; i++)
                {
                    if (values[i] != System.Windows.DependencyProperty.UnsetValue)
                    {
                        if (previousInt == (int)values[i])
                            continue;
                        else
                            return Visibility.Visible;
                    }
                    else return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            catch { return Visibility.Visible; }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Compares values by their ToString() text. So the int 5 and the string "5" match.
    /// </summary>
    public class StringMatchToBool : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null) return false;
                // Unlike the integer converters, fewer than two values gives false.
                if (values.Length < 2) return false;
                string previousString = null;
                // A null first value passes this check, and ToString() on it throws, which the
                // catch turns into false.
                if (values[0] != System.Windows.DependencyProperty.UnsetValue)
                    previousString = values[0].ToString();
                else
                    return false;

                for (int i = 1; i < values.Length; i++)
                {
                    if (values[i] != System.Windows.DependencyProperty.UnsetValue)
                    {
                        if (values[i] == null)
                            return false;

                        if (previousString == values[i].ToString())
                            continue;
                        else
                            return false;
                    }
                    else return false;
                }
                return true;
            }
            catch { return false; }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Expects four values: two path-like objects and two ints. Returns true only when the paths'
    /// text is equal and the two ints are equal, so ("A", "A", 2, 2) gives true and ("A", "A", 2,
    /// 3) gives false. Any values beyond the fourth are ignored.
    /// </summary>
    public class WFMenuItemIsCurrent : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null) return false;
                if (values.Length < 4) return false;

                string path1;
                if (values[0] != System.Windows.DependencyProperty.UnsetValue && values[0] != null)
                    path1 = values[0].ToString();
                else
                    return false;

                string path2;
                if (values[1] != System.Windows.DependencyProperty.UnsetValue && values[1] != null)
                    path2 = values[1].ToString();
                else
                    return false;

                if (path1 == path2)
                {
                    // A non-int in either index position throws on unboxing, and the catch then
                    // returns false.
                    int displayIndex = (int)values[2];
                    int currentIndex = (int)values[3];

                    return displayIndex == currentIndex;
                }
                else return false;
            }
            catch { return false; }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
