/*
 * WPF binding converters that turn model values into display values and, in a few cases, back
 * again. They cover DVD remote commands and localized text, bit arrays and strings, RGB source
 * patterns and a solid brush, and localized data-cell names. Others filter layout and data-history
 * collections, map an enable flag to a margin, read a chart series' value path, and turn a label
 * position into a Dock side. The converters share no state and do not call one another. Several
 * ConvertBack methods throw or return null, so bindings that use them must be one-way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.TextFormatting;

namespace CalUI
{
    /// <summary>
    /// Convert hands off to ConvertorHelpers. ConvertBack reverses it by comparing the incoming
    /// text with each command's localized label in the current language.
    /// </summary>
    [ValueConversion(typeof(DVDCommands), typeof(String))]
    public class DVDCommandToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertorHelpers.DVDCommandToString((DVDCommands)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value throws InvalidCastException here, before any label is compared.
            string stringValue = (string)value;

            // String == is an exact, case-sensitive match, so the text must equal the localized
            // label character for character. If two keys localize to the same text, the earlier
            // branch wins.
            if (stringValue == Localizer.LOC("DISC_EDITOR_Menu"))
            {
                return DVDCommands.Menu;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Up"))
            {
                return DVDCommands.Up;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Down"))
            {
                return DVDCommands.Down;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Left"))
            {
                return DVDCommands.Left;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Right"))
            {
                return DVDCommands.Right;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Next"))
            {
                return DVDCommands.Next;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Prev"))
            {
                return DVDCommands.Prev;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Enter"))
            {
                return DVDCommands.Enter;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Play"))
            {
                return DVDCommands.Play;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Pause"))
            {
                return DVDCommands.Pause;
            }
            else if (stringValue == Localizer.LOC("DISC_EDITOR_Stop"))
            {
                return DVDCommands.Stop;
            }

            // Any text that matches no label ends up here, so a two-way binding gets an exception
            // rather than a default command.
            throw new ArgumentOutOfRangeException(String.Format("'{0}' was not mapped to a DVDCommands enum", value));
        }

        #endregion
    }
    /// <summary>
    /// Both directions hand off to Cal.CalIO.Utility. The casts throw InvalidCastException if the
    /// bound value has the wrong type.
    /// </summary>
    [ValueConversion(typeof(BitArray), typeof(String))]
    public class BitArrayToString : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Cal.CalIO.Utility.BitArrayToString((BitArray)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Cal.CalIO.Utility.StringToBitArray((string)value);
        }

        #endregion
    }
    /// <summary>
    /// Multi-binding converter: values[0] must be an ISourcePattern and values[1] the expand flag.
    /// It returns black on any bad input, and for any pattern other than RGB_SourcePattern.
    /// </summary>
    public class PatternStringToColor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            Color color = Color.FromRgb(0, 0, 0);

            // A binding with the wrong number of sources yields a black brush instead of an
            // exception.
            if (values.Length != 2)
                return new SolidColorBrush(color);//error case

            // UnsetValue shows up while a source binding has not resolved yet. Black is shown
            // until both values are there.
            if ((values[0] == DependencyProperty.UnsetValue) || (values[1] == DependencyProperty.UnsetValue))
                return new SolidColorBrush(color);//error case

            ISourcePattern pattern = (ISourcePattern)values[0];
            bool expand = (bool)values[1];
            bool isVideoLevel = pattern.IsVideoLevel;

            if (pattern is RGB_SourcePattern)
            {
                bool is8Bit = (pattern as RGB_SourcePattern).Is8Bit;
                color = Color.FromRgb(PercentToPCLevelByte((pattern as RGB_SourcePattern).RedLevel, is8Bit, isVideoLevel, expand),
                                      PercentToPCLevelByte((pattern as RGB_SourcePattern).GreenLevel, is8Bit, isVideoLevel, expand),
                                      PercentToPCLevelByte((pattern as RGB_SourcePattern).BlueLevel, is8Bit, isVideoLevel, expand));
            }

            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Turns one channel level into a 0–255 byte. An 8-bit level is used as is. A wider level
        /// is shifted right by two, so 1023 becomes 255 and 512 becomes 128.
        /// </summary>
        private byte PercentToPCLevelByte(int levelBit,
                                          bool is8Bit,
                                          bool isPatternVideo,
                                          bool expand)
        {
            byte byteLevel;

            if (is8Bit)
                byteLevel = (byte)levelBit;
            else
                byteLevel = (byte)(levelBit >> 2);

            // displayFullRange is true only when expand is false and the pattern is video-level.
            // In that case the shifted byte is returned unchanged. Expanded patterns, and
            // non-expanded PC-level patterns, take the percent path below.
            bool displayFullRange = expand ? false : isPatternVideo;

            if (!displayFullRange)
            {
                // The level is rounded to a percent using the pattern's own bit depth and range.
                // It is then converted back to a byte, so the swatch shows the rounded level.
                double roundedPercent = Cal.CalIO.Utility.GetPercentRoundedFromBit(levelBit, is8Bit, isPatternVideo);//round the percet..

                // Clamping keeps the percent in 0–100 before it is turned back into a bit value.
                if (roundedPercent > 100)
                    roundedPercent = 100;
                if (roundedPercent < 0)
                    roundedPercent = 0;

                // displayFullRange is always false at this point, so the last argument is false
                // and the second is fixed at true.
                byteLevel = (byte)Cal.CalIO.Utility.GetBitFromPercent(roundedPercent, true, displayFullRange);
            }

            return byteLevel;
        }
    }
    /// <summary>
    /// Looks up the key "DATANAME_" plus the cell text. For example, "Gamma" is looked up as
    /// "DATANAME_Gamma". If that lookup is empty or null, the original text is shown.
    /// </summary>
    [ValueConversion(typeof(String), typeof(String))]
    public class DataCellLocalizer : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string item = value as string;
            string localizedStr = null;

            // Null, empty, and text containing '%' or ',' are never looked up. Non-string values
            // become null through the as cast, so null is returned for them.
            if (!string.IsNullOrEmpty(item)
                && !item.Contains('%')
                && !item.Contains(','))
            {
                localizedStr = CalAppPlatform.Localizer.LOC("DATANAME_" + item);
            }

            if (!string.IsNullOrEmpty(localizedStr))
            {
                return localizedStr;
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Returns null instead of throwing, so a two-way binding gets null back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
    /// <summary>
    /// Keeps only categories whose CalContextCount is above zero. A value that is not the expected
    /// collection type gives null.
    /// </summary>
    [ValueConversion(typeof(ReadOnlyObservableCollection<LayoutCategory>), typeof(List<LayoutCategory>))]
    public class LayoutCategoriesWithLayoutsOnlyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyObservableCollection<LayoutCategory> objectsList = value as ReadOnlyObservableCollection<LayoutCategory>;
            if (objectsList != null)
            {
                // A new List is built on each call. It is a snapshot and raises no change
                // notifications of its own.
                return objectsList.Where(LayoutCategory => LayoutCategory.CalContextCount > 0).ToList<LayoutCategory>();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    /// <summary>
    /// Keeps only entries whose runtime type is exactly Layout. Reports and any subclass of Layout
    /// are left out.
    /// </summary>
    [ValueConversion(typeof(ReadOnlyObservableCollection<LayoutReportBase>), typeof(List<LayoutReportBase>))]
    public class LayoutOnlyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyObservableCollection<LayoutReportBase> objectsList = value as ReadOnlyObservableCollection<LayoutReportBase>;
            if (objectsList != null)
            {
                return objectsList.Where(LayoutOrReport => LayoutOrReport.GetType() == typeof(Layout)).ToList<LayoutReportBase>();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    /// <summary>
    /// Same pattern as the layout filter: only objects whose runtime type is exactly DataHistory
    /// are kept.
    /// </summary>
    [ValueConversion(typeof(ReadOnlyObservableCollection<DataHistoryReportPageBase>), typeof(List<DataHistoryReportPageBase>))]
    public class DataHistoryOnlyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyObservableCollection<DataHistoryReportPageBase> objectsList = value as ReadOnlyObservableCollection<DataHistoryReportPageBase>;
            if (objectsList != null)
            {
                return objectsList.Where(DataHistoryOrReportPage => DataHistoryOrReportPage.GetType() == typeof(DataHistory)).ToList<DataHistoryReportPageBase>();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    [ValueConversion(typeof(bool), typeof(Thickness))]
    public class EnableMarginConverter : IValueConverter
    {
        /// <summary>
        /// A true flag gives a margin of 3 on all sides, or the numeric converter parameter if one
        /// is given. False, null, or any non-bool value gives a margin of 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double margin = 0;
            bool enabled = false;

            if (value != null)
            {
                if (value is bool)
                {
                    enabled = (bool)value;
                }
                // A boxed bool? that has a value boxes as a plain bool, so this branch sets the
                // same value as the one above. A null value never reaches here.
                if (value is Nullable<bool>)
                {
                    if ((value as Nullable<bool>).HasValue)
                    {
                        enabled = (value as Nullable<bool>).Value;
                    }
                }
            }

            if (enabled == true)
            {
                margin = 3;

                if ((parameter != null)
                    && (Cal.CalIO.Utility.IsNumericType(parameter.GetType())))
                {
                    // TryParse sets margin to 0 when it fails, so an unparseable numeric parameter
                    // yields no margin rather than 3. An int parameter of 5 gives Thickness(5).
                    double.TryParse(parameter.ToString(), out margin);
                }
            }

            return new Thickness(margin);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Expects the bound value to be a Border whose visual parent is a chart DataPoint. Returns the
    /// DependentValuePath of that point's BarSeries or ColumnSeries, or an empty string otherwise.
    /// </summary>
    public class SeriesLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // If the parent is not a DataPoint, the as cast yields null and the method falls
            // through to the empty string.
            DataPoint parent = VisualTreeHelper.GetParent(value as Border) as DataPoint;
            if (parent != null)
            {
                BarSeries barSeries = parent.ParentSeries as BarSeries;
                if (barSeries != null)
                {
                    return barSeries.DependentValuePath;
                }

                ColumnSeries colSeries = parent.ParentSeries as ColumnSeries;
                if (colSeries != null)
                {
                    return colSeries.DependentValuePath;
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    [ValueConversion(typeof(LabelPosition), typeof(System.Windows.Controls.Dock))]
    public class LabelPositionToDockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            LabelPosition position = LabelPosition.Left;
            try
            {
                // Any failure here leaves the position as Left. That includes a null value (the
                // ToString call throws) and a name that is not in LabelPosition. Enum.Parse also
                // accepts numeric text, and an undefined number falls to the default case.
                position = (LabelPosition)Enum.Parse(typeof(LabelPosition), value.ToString());
            }
            catch
            { }

            switch (position)
            {
                case LabelPosition.Top:
                    return System.Windows.Controls.Dock.Top;
                case LabelPosition.Right:
                    return System.Windows.Controls.Dock.Right;
                case LabelPosition.Bottom:
                    return System.Windows.Controls.Dock.Bottom;
                case LabelPosition.Left:
                default:
                    return System.Windows.Controls.Dock.Left;
            }
        }

        /// <summary>
        /// Returns null, so the Dock value is never written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
