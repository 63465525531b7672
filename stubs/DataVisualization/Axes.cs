// Stand-in for the WPF Toolkit charting library: axes (linear, category) and their parts.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// The direction in which an axis runs.
    /// </summary>
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    /// <summary>
    /// The edge of the plot area on which an axis sits; Auto puts X axes at the bottom and Y axes on
    /// the left.
    /// </summary>
    public enum AxisLocation
    {
        Auto,
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// The unit of a <see cref="UnitValue"/>.
    /// </summary>
    public enum Unit
    {
        Pixels
    }

    /// <summary>
    /// A length with its unit.
    /// </summary>
    public struct UnitValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitValue"/> struct.
        /// </summary>
        public UnitValue(double value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        public Unit Unit { get; }
    }

    /// <summary>
    /// The values an axis spans.
    /// </summary>
    public struct Range
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> struct.
        /// </summary>
        public Range(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Gets the smallest value.
        /// </summary>
        public double Minimum { get; }

        /// <summary>
        /// Gets the largest value.
        /// </summary>
        public double Maximum { get; }
    }

    /// <summary>
    /// An axis: maps values to distances along the plot area.
    /// </summary>
    public interface IAxis
    {
        /// <summary>
        /// Gets the direction of the axis.
        /// </summary>
        AxisOrientation Orientation { get; }

        /// <summary>
        /// Gets the distance in pixels of a value from the start of the axis (left or bottom); NaN
        /// when the axis cannot place the value.
        /// </summary>
        UnitValue GetPlotAreaCoordinate(object value);
    }

    /// <summary>
    /// An axis over a continuous range of values.
    /// </summary>
    public interface IRangeAxis : IAxis
    {
        /// <summary>
        /// Gets the range shown.
        /// </summary>
        Range Range { get; }

        /// <summary>
        /// Gets the value at a distance from the start of the axis, or null while the axis has no length.
        /// </summary>
        IComparable GetValueAtPosition(UnitValue position);
    }

    /// <summary>
    /// Base of the axes: where the axis sits and which way it runs.
    /// </summary>
    public abstract class Axis : Control, IAxis
    {
        /// <summary>
        /// Identifies the Location dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(AxisLocation), typeof(Axis),
            new FrameworkPropertyMetadata(AxisLocation.Auto, LayoutOptions));

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis),
            new FrameworkPropertyMetadata(AxisOrientation.None, LayoutOptions, OnRangeChanged));

        private const FrameworkPropertyMetadataOptions LayoutOptions = FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsParentMeasure;
        private double length;

        /// <summary>
        /// Gets or sets the edge the axis sits on.
        /// </summary>
        public AxisLocation Location
        {
            get { return (AxisLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the direction of the axis.
        /// </summary>
        public AxisOrientation Orientation
        {
            get { return (AxisOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the chart showing the axis.
        /// </summary>
        internal Chart Host { get; set; }

        /// <summary>
        /// Gets or sets the length of the plot area along the axis, set by the chart's EdgePanel.
        /// </summary>
        internal double Length
        {
            get
            {
                return length;
            }

            set
            {
                if (length != value)
                {
                    length = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Gets the edge index used by EdgePanel: 0 left, 1 top, 2 right, 3 bottom.
        /// </summary>
        internal int EdgeIndex
        {
            get
            {
                var location = Location != AxisLocation.Auto ? Location : Orientation == AxisOrientation.Y ? AxisLocation.Left : AxisLocation.Bottom;
                return (int)location - 1;
            }
        }

        /// <summary>
        /// Gets the room the axis takes across its edge.
        /// </summary>
        internal double Thickness
        {
            get { return EdgeIndex % 2 == 0 ? DesiredSize.Width : DesiredSize.Height; }
        }

        /// <summary>
        /// Gets the distance of a value from the start of the axis.
        /// </summary>
        public abstract UnitValue GetPlotAreaCoordinate(object value);

        /// <summary>
        /// Gets the values the given series plot against this axis (with 0 for series filled to their
        /// origin).
        /// </summary>
        internal IEnumerable<object> ValuesOf(IEnumerable<DataPointSeries> series)
        {
            foreach (var s in series)
            {
                bool independent = s.IndependentAxis == this;
                bool dependent = s.DependentRangeAxis == this;
                foreach (var point in s.DataPoints)
                {
                    if (independent)
                    {
                        yield return point.IndependentValue;
                    }

                    if (dependent)
                    {
                        yield return point.DependentValue;
                    }
                }

                if (dependent && s.FillsToOrigin)
                {
                    yield return 0.0;
                }
            }
        }

        /// <summary>
        /// Reads a value as a number; NaN when it is not one.
        /// </summary>
        internal static double ToDouble(object value)
        {
            double result;
            if (value is double)
            {
                return (double)value;
            }

            return value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
        }

        /// <summary>
        /// Asks the chart to work out the ranges again.
        /// </summary>
        protected static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Axis)d).Host?.Invalidate();
        }
    }

    /// <summary>
    /// An axis that shows itself: a line with ticks and labels, its title, and optional grid lines
    /// across the plot area.
    /// </summary>
    public abstract class DisplayAxis : Axis
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(DisplayAxis),
            new PropertyMetadata(null, (d, e) => ((DisplayAxis)d).title.Content = e.NewValue));

        /// <summary>
        /// Identifies the ShowGridLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(DisplayAxis),
            new PropertyMetadata(false, (d, e) => ((DisplayAxis)d).GridLines.InvalidateVisual()));

        private const double TickLength = 4;
        private static readonly RotateTransform Upright = new RotateTransform(-90);
        private readonly Title title = new Title();
        private readonly List<AxisLabel> labels = new List<AxisLabel>();
        private readonly VisualCollection children;
        private Style axisLabelStyle;

        static DisplayAxis()
        {
            Upright.Freeze();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayAxis), new FrameworkPropertyMetadata(typeof(DisplayAxis)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayAxis"/> class.
        /// </summary>
        protected DisplayAxis()
        {
            children = new VisualCollection(this) { title };
            GridLines = new AxisGridLines(this);
            Panel.SetZIndex(GridLines, -1);
        }

        /// <summary>
        /// Gets or sets whether grid lines are drawn across the plot area at the ticks.
        /// </summary>
        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the tick labels.
        /// </summary>
        public Style AxisLabelStyle
        {
            get
            {
                return axisLabelStyle;
            }

            set
            {
                axisLabelStyle = value;
                labels.ForEach(l => l.Style = value);
            }
        }

        /// <summary>
        /// Gets the element that draws the grid lines; the chart puts it behind the series.
        /// </summary>
        internal FrameworkElement GridLines { get; }

        /// <summary>
        /// Gets the values at which the ticks sit.
        /// </summary>
        internal List<object> Ticks { get; private set; } = new List<object>();

        /// <summary>
        /// Gets the number of visual children: the title and the labels.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// Works out the range and ticks from the series and makes a label for each tick.
        /// </summary>
        internal void Update(IList<DataPointSeries> series)
        {
            Ticks = CalculateTicks(series);
            foreach (var label in labels)
            {
                children.Remove(label);
            }

            labels.Clear();
            foreach (var tick in Ticks)
            {
                var label = new AxisLabel { Content = string.Format(CultureInfo.CurrentCulture, "{0:G6}", tick), Style = axisLabelStyle };
                labels.Add(label);
                children.Add(label);
            }

            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
            GridLines.InvalidateVisual();
        }

        /// <summary>
        /// Works out the range from the values of the series and returns the tick values.
        /// </summary>
        internal abstract List<object> CalculateTicks(IList<DataPointSeries> series);

        /// <summary>
        /// Gets a visual child.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The axis is as thick as its widest (or tallest) label, the ticks and the title.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            bool vertical = EdgeIndex % 2 == 0;
            title.LayoutTransform = vertical ? Upright : Transform.Identity;
            var any = new Size(double.PositiveInfinity, double.PositiveInfinity);
            title.Measure(any);
            double thickness = 0;
            foreach (var label in labels)
            {
                label.Measure(any);
                thickness = Math.Max(thickness, vertical ? label.DesiredSize.Width : label.DesiredSize.Height);
            }

            thickness += TickLength + (vertical ? title.DesiredSize.Width : title.DesiredSize.Height);
            return vertical ? new Size(thickness, 0) : new Size(0, thickness);
        }

        /// <summary>
        /// Puts each label beside its tick and the title on the far side.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            int edge = EdgeIndex;
            if (IsSquashed(arrangeSize))
            {
                foreach (UIElement child in labels.Cast<UIElement>().Concat(new[] { title }))
                {
                    child.Arrange(new Rect());
                }

                return arrangeSize;
            }

            for (int i = 0; i < labels.Count; i++)
            {
                var size = labels[i].DesiredSize;
                double along = Along(GetPlotAreaCoordinate(Ticks[i]).Value, arrangeSize);
                if (double.IsNaN(along))
                {
                    labels[i].Arrange(new Rect());
                }
                else if (edge % 2 == 0)
                {
                    double x = edge == 0 ? arrangeSize.Width - TickLength - size.Width : TickLength;
                    labels[i].Arrange(new Rect(new Point(x, along - size.Height / 2), size));
                }
                else
                {
                    double y = edge == 1 ? arrangeSize.Height - TickLength - size.Height : TickLength;
                    labels[i].Arrange(new Rect(new Point(along - size.Width / 2, y), size));
                }
            }

            var titleSize = title.DesiredSize;
            var titleAt = edge % 2 == 0
                ? new Point(edge == 0 ? 0 : arrangeSize.Width - titleSize.Width, (arrangeSize.Height - titleSize.Height) / 2)
                : new Point((arrangeSize.Width - titleSize.Width) / 2, edge == 1 ? 0 : arrangeSize.Height - titleSize.Height);
            title.Arrange(new Rect(titleAt, titleSize));
            return arrangeSize;
        }

        /// <summary>
        /// Draws the axis line on the plot-area side and a tick mark at each tick.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsSquashed(RenderSize))
            {
                return;
            }

            var pen = new Pen(Foreground, 1);
            int edge = EdgeIndex;
            double w = ActualWidth, h = ActualHeight;
            double line = edge == 0 ? w : edge == 1 ? h : 0;
            double tickEnd = edge < 2 ? line - TickLength : TickLength;
            drawingContext.DrawLine(pen, edge % 2 == 0 ? new Point(line, 0) : new Point(0, line), edge % 2 == 0 ? new Point(line, h) : new Point(w, line));
            foreach (var tick in Ticks)
            {
                double along = Along(GetPlotAreaCoordinate(tick).Value, RenderSize);
                if (!double.IsNaN(along))
                {
                    drawingContext.DrawLine(pen, edge % 2 == 0 ? new Point(line, along) : new Point(along, line), edge % 2 == 0 ? new Point(tickEnd, along) : new Point(along, tickEnd));
                }
            }
        }

        /// <summary>
        /// Gets whether the axis has been given no room across its edge (its Width or Height set to 0),
        /// so it shows nothing.
        /// </summary>
        private bool IsSquashed(Size size)
        {
            return (EdgeIndex % 2 == 0 ? size.Width : size.Height) <= 0;
        }

        /// <summary>
        /// Turns a coordinate (from the start of the axis) into a position from the top or left.
        /// </summary>
        private double Along(double coordinate, Size size)
        {
            return Orientation == AxisOrientation.Y ? size.Height - coordinate : coordinate;
        }

        /// <summary>
        /// Draws the grid lines of an axis across the plot area.
        /// </summary>
        private class AxisGridLines : FrameworkElement
        {
            private static readonly Pen GridPen = new Pen(Brushes.LightGray, 1);
            private readonly DisplayAxis axis;

            static AxisGridLines()
            {
                GridPen.Freeze();
            }

            public AxisGridLines(DisplayAxis axis)
            {
                this.axis = axis;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                if (!axis.ShowGridLines)
                {
                    return;
                }

                foreach (var tick in axis.Ticks)
                {
                    double along = axis.Along(axis.GetPlotAreaCoordinate(tick).Value, RenderSize);
                    if (double.IsNaN(along))
                    {
                        continue;
                    }

                    if (axis.Orientation == AxisOrientation.Y)
                    {
                        drawingContext.DrawLine(GridPen, new Point(0, along), new Point(ActualWidth, along));
                    }
                    else
                    {
                        drawingContext.DrawLine(GridPen, new Point(along, 0), new Point(along, ActualHeight));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The label at a tick of an axis.
    /// </summary>
    public class AxisLabel : ContentControl
    {
    }

    /// <summary>
    /// An axis over a range of numbers; the range comes from the data unless Minimum or Maximum is set.
    /// </summary>
    public abstract class NumericAxis : DisplayAxis, IRangeAxis
    {
        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double?), typeof(NumericAxis), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double?), typeof(NumericAxis), new PropertyMetadata(null, OnRangeChanged));

        private static readonly DependencyPropertyKey ActualMinimumKey = DependencyProperty.RegisterReadOnly("ActualMinimum", typeof(double), typeof(NumericAxis), new PropertyMetadata(0.0));
        private static readonly DependencyPropertyKey ActualMaximumKey = DependencyProperty.RegisterReadOnly("ActualMaximum", typeof(double), typeof(NumericAxis), new PropertyMetadata(1.0));

        /// <summary>
        /// Gets or sets the fixed start of the range, or null to take it from the data.
        /// </summary>
        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fixed end of the range, or null to take it from the data.
        /// </summary>
        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets the start of the range shown.
        /// </summary>
        public double ActualMinimum
        {
            get { return (double)GetValue(ActualMinimumKey.DependencyProperty); }
        }

        /// <summary>
        /// Gets the end of the range shown.
        /// </summary>
        public double ActualMaximum
        {
            get { return (double)GetValue(ActualMaximumKey.DependencyProperty); }
        }

        /// <summary>
        /// Gets the range shown.
        /// </summary>
        public Range Range
        {
            get { return new Range(ActualMinimum, ActualMaximum); }
        }

        /// <summary>
        /// Gets the distance of a value from the start of the axis.
        /// </summary>
        public override UnitValue GetPlotAreaCoordinate(object value)
        {
            double low = Scale(ActualMinimum);
            return new UnitValue((Scale(ToDouble(value)) - low) / (Scale(ActualMaximum) - low) * Length, Unit.Pixels);
        }

        /// <summary>
        /// Gets the value at a distance from the start of the axis, or null while the axis has no length.
        /// </summary>
        public IComparable GetValueAtPosition(UnitValue position)
        {
            if (Length <= 0)
            {
                return null;
            }

            double low = Scale(ActualMinimum);
            return Unscale(low + position.Value / Length * (Scale(ActualMaximum) - low));
        }

        /// <summary>
        /// Takes the range from the plottable values of the series, then lets the axis round it.
        /// </summary>
        internal override List<object> CalculateTicks(IList<DataPointSeries> series)
        {
            var values = ValuesOf(series).Select(ToDouble).Where(v => !double.IsNaN(v) && !double.IsInfinity(v) && CanPlot(v)).ToList();
            var ticks = values.Count > 0 ? Fit(values.Min(), values.Max()) : Fit(double.NaN, double.NaN);
            return ticks.Cast<object>().ToList();
        }

        /// <summary>
        /// Sets the range shown.
        /// </summary>
        protected void SetRange(double minimum, double maximum)
        {
            SetValue(ActualMinimumKey, minimum);
            SetValue(ActualMaximumKey, maximum);
        }

        /// <summary>
        /// Sets the range from the data's smallest and largest values (NaN when there are none) and
        /// Minimum/Maximum, and returns the tick values.
        /// </summary>
        protected abstract IEnumerable<double> Fit(double dataMinimum, double dataMaximum);

        /// <summary>
        /// Maps a value onto the linear scale along the axis.
        /// </summary>
        protected virtual double Scale(double value)
        {
            return value;
        }

        /// <summary>
        /// Maps a point of the linear scale back to a value.
        /// </summary>
        protected virtual double Unscale(double value)
        {
            return value;
        }

        /// <summary>
        /// Gets whether the axis can show a value.
        /// </summary>
        protected virtual bool CanPlot(double value)
        {
            return true;
        }
    }

    /// <summary>
    /// A numeric axis with evenly spaced ticks.
    /// </summary>
    public class LinearAxis : NumericAxis
    {
        /// <summary>
        /// Identifies the Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(double?), typeof(LinearAxis), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// Gets or sets the step between ticks, or null (or not above 0) to choose one.
        /// </summary>
        public double? Interval
        {
            get { return (double?)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Without Minimum/Maximum the range is widened to whole steps; about six steps are chosen
        /// when no interval is set.
        /// </summary>
        protected override IEnumerable<double> Fit(double dataMinimum, double dataMaximum)
        {
            if (double.IsNaN(dataMinimum))
            {
                dataMinimum = 0;
                dataMaximum = 1;
            }
            else if (dataMinimum == dataMaximum)
            {
                dataMinimum -= 1;
                dataMaximum += 1;
            }

            double low = Minimum ?? dataMinimum;
            double high = Maximum ?? dataMaximum;
            if (!(high > low))
            {
                high = low + 1;
            }

            double step = Interval > 0 && (high - low) / Interval.Value <= 1000 ? Interval.Value : NiceStep((high - low) / 6);
            if (Minimum == null)
            {
                low = Math.Floor(low / step) * step;
            }

            if (Maximum == null)
            {
                high = Math.Ceiling(high / step) * step;
            }

            SetRange(low, high);
            var ticks = new List<double>();
            for (double tick = Math.Ceiling(low / step - 1e-9) * step; tick <= high + step * 1e-9; tick += step)
            {
                ticks.Add(Math.Round(tick, 12));
            }

            return ticks;
        }

        private static double NiceStep(double rough)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double fraction = rough / magnitude;
            return (fraction < 1.5 ? 1 : fraction < 3 ? 2 : fraction < 7 ? 5 : 10) * magnitude;
        }
    }

    /// <summary>
    /// An axis of categories, the distinct values in the order the series give them, spaced evenly.
    /// </summary>
    public class CategoryAxis : DisplayAxis
    {
        /// <summary>
        /// Gets the length given to each category.
        /// </summary>
        internal double SlotLength
        {
            get { return Ticks.Count > 0 ? Length / Ticks.Count : Length; }
        }

        /// <summary>
        /// Gets the distance of a category's middle from the start of the axis; NaN for an unknown one.
        /// </summary>
        public override UnitValue GetPlotAreaCoordinate(object value)
        {
            int index = Ticks.IndexOf(value);
            return new UnitValue(index < 0 ? double.NaN : (index + 0.5) * SlotLength, Unit.Pixels);
        }

        /// <summary>
        /// The categories are the ticks.
        /// </summary>
        internal override List<object> CalculateTicks(IList<DataPointSeries> series)
        {
            return ValuesOf(series).Where(v => v != null).Distinct().ToList();
        }
    }
}
