using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// True when every value is true.
    /// </summary>
    public class MultiBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.All(v => v is bool && (bool)v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True when the value is the enum member given as the parameter; true back gives the member.
    /// </summary>
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? parameter : Binding.DoNothing;
        }
    }

    /// <summary>
    /// A grid that can draw solid lines of its own brush and thickness between its cells.
    /// </summary>
    public class GridControl : Grid
    {
        public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(GridControl), new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty GridLineThicknessProperty = DependencyProperty.Register("GridLineThickness", typeof(double), typeof(GridControl), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ShowCustomGridLinesProperty = DependencyProperty.Register("ShowCustomGridLines", typeof(bool), typeof(GridControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetValue(GridLineBrushProperty, value); }
        }

        public double GridLineThickness
        {
            get { return (double)GetValue(GridLineThicknessProperty); }
            set { SetValue(GridLineThicknessProperty, value); }
        }

        public bool ShowCustomGridLines
        {
            get { return (bool)GetValue(ShowCustomGridLinesProperty); }
            set { SetValue(ShowCustomGridLinesProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (!ShowCustomGridLines || GridLineThickness <= 0)
                return;
            var pen = new Pen(GridLineBrush, GridLineThickness);
            foreach (ColumnDefinition column in ColumnDefinitions.Skip(1))
                dc.DrawLine(pen, new Point(column.Offset, 0), new Point(column.Offset, ActualHeight));
            foreach (RowDefinition row in RowDefinitions.Skip(1))
                dc.DrawLine(pen, new Point(0, row.Offset), new Point(ActualWidth, row.Offset));
        }
    }

    /// <summary>
    /// A pattern control that draws in code: it redraws whenever its pattern changes, showing
    /// levels as its container's level expansion says.
    /// </summary>
    public abstract class DrawnPatternControl : UserControl, IPatternControl
    {
        public static readonly DependencyProperty CurrentPatternProperty = DependencyProperty.Register("CurrentPattern", typeof(ISourcePattern), typeof(DrawnPatternControl), new PropertyMetadata((d, e) => ((DrawnPatternControl)d).Redraw()));

        private string patternTitle;

        protected DrawnPatternControl()
        {
            Background = Brushes.Black;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ISourcePattern CurrentPattern
        {
            get { return (ISourcePattern)GetValue(CurrentPatternProperty); }
            set { SetValue(CurrentPatternProperty, value); }
        }

        public string PatternTitle
        {
            get { return patternTitle; }
            protected set
            {
                patternTitle = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("PatternTitle"));
            }
        }

        /// <summary>
        /// The screen byte of a code value of the pattern's encoding, with video levels expanded
        /// when the container asks for it and adds no HDR signalling.
        /// </summary>
        protected byte Screen(int code)
        {
            ISourcePattern pattern = CurrentPattern;
            var container = DataContext as IPatternControlContainer;
            bool expand = container != null && container.ExpandLevelsProp.EffectiveCheck && container.MetadataMode == HDRMetadataModes.None;
            return Utility.PercentToPCLevelByte(code, pattern.Is8Bit, pattern.IsVideoLevel, expand);
        }

        /// <summary>
        /// The screen byte of a stimulus percent.
        /// </summary>
        protected byte Level(double percent)
        {
            return Screen(Utility.GetBitFromPercent(percent, CurrentPattern.Is8Bit, CurrentPattern.IsVideoLevel));
        }

        /// <summary>
        /// A frozen brush of one colour.
        /// </summary>
        protected static Brush Solid(byte r, byte g, byte b)
        {
            var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        private void Redraw()
        {
            Content = CurrentPattern == null ? null : Draw(CurrentPattern);
        }

        /// <summary>
        /// The visual of a pattern.
        /// </summary>
        protected abstract UIElement Draw(ISourcePattern pattern);
    }
}
