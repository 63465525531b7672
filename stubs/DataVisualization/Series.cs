// Stand-in for the WPF Toolkit charting library: series, series definitions and data points.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A series of a chart.
    /// </summary>
    public interface ISeries
    {
    }

    /// <summary>
    /// Base of the series.
    /// </summary>
    public abstract class Series : Control, ISeries
    {
        /// <summary>
        /// Gets or sets the chart showing the series.
        /// </summary>
        internal Chart Host { get; set; }

        /// <summary>
        /// Gets or sets the definition series this series draws for, if any.
        /// </summary>
        internal Series Owner { get; set; }

        /// <summary>
        /// Gets the chart showing the series or its owner.
        /// </summary>
        internal Chart ChartHost
        {
            get { return Host ?? Owner?.Host; }
        }

        /// <summary>
        /// Gets the series that draw the points.
        /// </summary>
        internal abstract IEnumerable<DataPointSeries> Parts { get; }
    }

    /// <summary>
    /// A series that makes a data point for each item of ItemsSource, with the item as DataContext and
    /// its values read through IndependentValuePath and DependentValuePath, and places the points in
    /// the "PlotArea" panel of its template by its two axes.
    /// </summary>
    public abstract class DataPointSeries : Series
    {
        /// <summary>
        /// Identifies the ItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPointSeries),
            new PropertyMetadata(null, (d, e) => ((DataPointSeries)d).OnItemsSourceChanged(e.OldValue as INotifyCollectionChanged, e.NewValue as INotifyCollectionChanged)));

        private readonly List<DataPoint> points = new List<DataPoint>();
        private string independentValuePath;
        private string dependentValuePath;
        private Style dataPointStyle;
        private IAxis independentAxis;
        private IRangeAxis dependentRangeAxis;
        private Panel plotArea;

        static DataPointSeries()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPointSeries), new FrameworkPropertyMetadata(typeof(DataPointSeries)));
        }

        /// <summary>
        /// Gets or sets the items shown.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path from an item to its independent value; empty for the item itself.
        /// </summary>
        public string IndependentValuePath
        {
            get
            {
                return independentValuePath;
            }

            set
            {
                independentValuePath = value;
                points.ForEach(BindValues);
            }
        }

        /// <summary>
        /// Gets or sets the path from an item to its dependent value; empty for the item itself.
        /// </summary>
        public string DependentValuePath
        {
            get
            {
                return dependentValuePath;
            }

            set
            {
                dependentValuePath = value;
                points.ForEach(BindValues);
            }
        }

        /// <summary>
        /// Gets or sets the style of the data points.
        /// </summary>
        public Style DataPointStyle
        {
            get
            {
                return dataPointStyle;
            }

            set
            {
                dataPointStyle = value;
                points.ForEach(p => p.Style = value);
            }
        }

        /// <summary>
        /// Gets or sets how long points take to move; this stand-in moves them at once.
        /// </summary>
        public TimeSpan TransitionDuration { get; set; }

        /// <summary>
        /// Gets or sets the axis of the independent values.
        /// </summary>
        public IAxis IndependentAxis
        {
            get
            {
                return independentAxis;
            }

            set
            {
                independentAxis = value;
                ChartHost?.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the axis of the dependent values.
        /// </summary>
        public IRangeAxis DependentRangeAxis
        {
            get
            {
                return dependentRangeAxis;
            }

            set
            {
                dependentRangeAxis = value;
                ChartHost?.Invalidate();
            }
        }

        /// <summary>
        /// Gets the axis the independent values are placed by.
        /// </summary>
        public IAxis ActualIndependentAxis
        {
            get { return independentAxis; }
        }

        /// <summary>
        /// Gets the axis the dependent values are placed by.
        /// </summary>
        public IRangeAxis ActualDependentRangeAxis
        {
            get { return dependentRangeAxis; }
        }

        /// <summary>
        /// Gets the data points in the order of the items.
        /// </summary>
        internal List<DataPoint> DataPoints
        {
            get { return points; }
        }

        /// <summary>
        /// Gets whether the series is drawn from the dependent axis's origin, so the range takes in 0.
        /// </summary>
        internal virtual bool FillsToOrigin
        {
            get { return false; }
        }

        internal override IEnumerable<DataPointSeries> Parts
        {
            get { return new[] { this }; }
        }

        /// <summary>
        /// Gets the data points in the order of the items.
        /// </summary>
        protected IEnumerable<DataPoint> ActiveDataPoints
        {
            get { return points; }
        }

        /// <summary>
        /// Gets the size of the plot area at the last layout.
        /// </summary>
        protected Size PlotSize { get; private set; }

        /// <summary>
        /// Puts the data points into the "PlotArea" panel of the new template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            points.ForEach(p => plotArea?.Children.Remove(p));
            plotArea = GetTemplateChild("PlotArea") as Panel;
            points.ForEach(p => plotArea?.Children.Add(p));
        }

        /// <summary>
        /// Gets where a point sits in the plot area, or null when its axes cannot place it.
        /// </summary>
        internal Point? PositionOf(DataPoint point)
        {
            if (independentAxis == null || dependentRangeAxis == null)
            {
                return null;
            }

            double independent = independentAxis.GetPlotAreaCoordinate(point.ActualIndependentValue).Value;
            double dependent = dependentRangeAxis.GetPlotAreaCoordinate(point.ActualDependentValue).Value;
            if (double.IsNaN(independent) || double.IsNaN(dependent) || double.IsInfinity(independent) || double.IsInfinity(dependent))
            {
                return null;
            }

            return independentAxis.Orientation == AxisOrientation.Y
                ? new Point(dependent, PlotSize.Height - independent)
                : new Point(independent, PlotSize.Height - dependent);
        }

        /// <summary>
        /// Gets the distance of the dependent axis's origin (0, kept within the axis) from its start.
        /// </summary>
        internal double OriginCoordinate()
        {
            double origin = dependentRangeAxis.GetPlotAreaCoordinate(0.0).Value;
            double length = dependentRangeAxis.Orientation == AxisOrientation.Y ? PlotSize.Height : PlotSize.Width;
            return double.IsNaN(origin) ? 0 : Math.Max(0, Math.Min(length, origin));
        }

        /// <summary>
        /// Centres a point on its position; a point that cannot be placed is hidden.
        /// </summary>
        internal virtual void PlacePoint(DataPoint point)
        {
            var at = PositionOf(point);
            point.Visibility = at.HasValue ? Visibility.Visible : Visibility.Hidden;
            if (at.HasValue)
            {
                Canvas.SetLeft(point, at.Value.X - point.DesiredSize.Width / 2);
                Canvas.SetTop(point, at.Value.Y - point.DesiredSize.Height / 2);
            }
        }

        /// <summary>
        /// Makes a data point of the series' kind.
        /// </summary>
        protected abstract DataPoint CreateDataPoint();

        /// <summary>
        /// Redraws any shape that joins the points; none by default.
        /// </summary>
        protected virtual void UpdateShape()
        {
        }

        /// <summary>
        /// Places the points and redraws the shape for the new size.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            PlotSize = arrangeBounds;
            points.ForEach(PlacePoint);
            UpdateShape();
            return base.ArrangeOverride(arrangeBounds);
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= ItemsChanged;
            }

            if (newItems != null)
            {
                newItems.CollectionChanged += ItemsChanged;
            }

            Rebuild();
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            points.ForEach(p => plotArea?.Children.Remove(p));
            points.Clear();
            foreach (object item in ItemsSource ?? new object[0])
            {
                var point = CreateDataPoint();
                point.ParentSeries = this;
                point.DataContext = item;
                if (dataPointStyle != null)
                {
                    point.Style = dataPointStyle;
                }

                BindValues(point);
                points.Add(point);
                plotArea?.Children.Add(point);
            }

            ChartHost?.Invalidate();
        }

        private void BindValues(DataPoint point)
        {
            point.SetBinding(DataPoint.IndependentValueProperty, ValueBinding(independentValuePath, point.DataContext));
            point.SetBinding(DataPoint.DependentValueProperty, ValueBinding(dependentValuePath, point.DataContext));
        }

        private static Binding ValueBinding(string path, object item)
        {
            return string.IsNullOrEmpty(path) ? new Binding { Source = item } : new Binding(path) { Source = item };
        }
    }

    /// <summary>
    /// Base of the series drawn as a shape through their points in order of independent value.
    /// </summary>
    /// <typeparam name="T">The kind of data point.</typeparam>
    public abstract class LineAreaBaseSeries<T> : DataPointSeries where T : DataPoint, new()
    {
        /// <summary>
        /// Makes a data point of type T.
        /// </summary>
        protected override DataPoint CreateDataPoint()
        {
            return new T();
        }

        /// <summary>
        /// Draws the shape through the placed points, sorted along the independent axis.
        /// </summary>
        protected override void UpdateShape()
        {
            bool vertical = ActualIndependentAxis?.Orientation == AxisOrientation.Y;
            UpdateShapeFromPoints(ActiveDataPoints.Select(PositionOf).Where(p => p.HasValue).Select(p => p.Value).OrderBy(p => vertical ? -p.Y : p.X).ToList());
        }

        /// <summary>
        /// Draws the shape through the given points.
        /// </summary>
        protected abstract void UpdateShapeFromPoints(IEnumerable<Point> points);
    }

    /// <summary>
    /// A series drawn as a polyline through its points.
    /// </summary>
    public class LineSeries : LineAreaBaseSeries<LineDataPoint>
    {
        /// <summary>
        /// Identifies the Points dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PointCollection), typeof(LineSeries));

        /// <summary>
        /// Identifies the PolylineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty PolylineStyleProperty = DependencyProperty.Register("PolylineStyle", typeof(Style), typeof(LineSeries));

        static LineSeries()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineSeries), new FrameworkPropertyMetadata(typeof(LineSeries)));
        }

        /// <summary>
        /// Gets the points of the polyline, in plot-area pixels.
        /// </summary>
        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            private set { SetValue(PointsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the polyline.
        /// </summary>
        public Style PolylineStyle
        {
            get { return (Style)GetValue(PolylineStyleProperty); }
            set { SetValue(PolylineStyleProperty, value); }
        }

        /// <summary>
        /// Sets the polyline's points.
        /// </summary>
        protected override void UpdateShapeFromPoints(IEnumerable<Point> points)
        {
            var collection = new PointCollection(points);
            collection.Freeze();
            Points = collection;
        }
    }

    /// <summary>
    /// A series of unjoined points.
    /// </summary>
    public class ScatterSeries : DataPointSeries
    {
        /// <summary>
        /// Makes a scatter data point.
        /// </summary>
        protected override DataPoint CreateDataPoint()
        {
            return new ScatterDataPoint();
        }
    }

    /// <summary>
    /// A series of blocks, each from the dependent axis's origin to its value, side by side with the
    /// other column series on the same independent axis.
    /// </summary>
    public class ColumnSeries : DataPointSeries
    {
        internal override bool FillsToOrigin
        {
            get { return true; }
        }

        /// <summary>
        /// Sizes and places a point as its block; a point that cannot be placed is hidden.
        /// </summary>
        internal override void PlacePoint(DataPoint point)
        {
            var at = PositionOf(point);
            point.Visibility = at.HasValue ? Visibility.Visible : Visibility.Hidden;
            if (!at.HasValue)
            {
                return;
            }

            bool vertical = ActualIndependentAxis.Orientation == AxisOrientation.Y;
            double slot = (ActualIndependentAxis as CategoryAxis)?.SlotLength ?? (vertical ? PlotSize.Height : PlotSize.Width) / Math.Max(1, DataPoints.Count);
            var group = ChartHost?.AllSeries.OfType<ColumnSeries>().Where(s => s.IndependentAxis == IndependentAxis).ToList() ?? new List<ColumnSeries> { this };
            double width = slot * 0.8 / group.Count;
            double start = (vertical ? PlotSize.Height - at.Value.Y : at.Value.X) - slot * 0.4 + group.IndexOf(this) * width;
            double origin = OriginCoordinate();
            double value = vertical ? at.Value.X : PlotSize.Height - at.Value.Y;
            double height = Math.Abs(value - origin);
            point.Width = vertical ? height : width;
            point.Height = vertical ? width : height;
            Canvas.SetLeft(point, vertical ? Math.Min(value, origin) : start);
            Canvas.SetTop(point, vertical ? PlotSize.Height - start - width : PlotSize.Height - Math.Max(value, origin));
        }

        /// <summary>
        /// Makes a column data point.
        /// </summary>
        protected override DataPoint CreateDataPoint()
        {
            return new ColumnDataPoint();
        }
    }

    /// <summary>
    /// A column series whose points are bar data points.
    /// </summary>
    public class BarSeries : ColumnSeries
    {
        /// <summary>
        /// Makes a bar data point.
        /// </summary>
        protected override DataPoint CreateDataPoint()
        {
            return new BarDataPoint();
        }
    }

    /// <summary>
    /// A series that takes its data through a series definition and draws it with a series made for
    /// that definition.
    /// </summary>
    public abstract class DefinitionSeries : Series
    {
        private readonly DataPointSeries part;

        static DefinitionSeries()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DefinitionSeries), new FrameworkPropertyMetadata(typeof(DefinitionSeries)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefinitionSeries"/> class with one definition.
        /// </summary>
        protected DefinitionSeries()
        {
            part = CreateSeries();
            part.Owner = this;
            AddVisualChild(part);
            SeriesDefinitions = new ReadOnlyCollection<SeriesDefinition>(new[] { new SeriesDefinition(part) });
        }

        /// <summary>
        /// Gets the definitions: one, which takes the items, paths and data point style.
        /// </summary>
        public ReadOnlyCollection<SeriesDefinition> SeriesDefinitions { get; }

        /// <summary>
        /// Gets or sets the axis of the independent values.
        /// </summary>
        public IAxis IndependentAxis
        {
            get { return part.IndependentAxis; }
            set { part.IndependentAxis = value; }
        }

        /// <summary>
        /// Gets or sets the axis of the dependent values.
        /// </summary>
        public IRangeAxis DependentRangeAxis
        {
            get { return part.DependentRangeAxis; }
            set { part.DependentRangeAxis = value; }
        }

        /// <summary>
        /// Gets or sets how long points take to move; this stand-in moves them at once.
        /// </summary>
        public TimeSpan TransitionDuration { get; set; }

        internal override IEnumerable<DataPointSeries> Parts
        {
            get { return new[] { part }; }
        }

        /// <summary>
        /// Gets the series that draws the definition.
        /// </summary>
        protected DataPointSeries Part
        {
            get { return part; }
        }

        /// <summary>
        /// Gets the number of visual children: the drawing series.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the drawing series.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return part;
        }

        /// <summary>
        /// Makes the series that draws the definition.
        /// </summary>
        protected abstract DataPointSeries CreateSeries();
    }

    /// <summary>
    /// The data of a definition series: items, value paths and data point style, passed on to the
    /// series that draws them.
    /// </summary>
    public class SeriesDefinition : FrameworkContentElement
    {
        /// <summary>
        /// Identifies the ItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SeriesDefinition),
            new PropertyMetadata(null, (d, e) => ((SeriesDefinition)d).series.ItemsSource = (IEnumerable)e.NewValue));

        private readonly DataPointSeries series;

        internal SeriesDefinition(DataPointSeries series)
        {
            this.series = series;
        }

        /// <summary>
        /// Gets or sets the path from an item to its independent value.
        /// </summary>
        public string IndependentValuePath
        {
            get { return series.IndependentValuePath; }
            set { series.IndependentValuePath = value; }
        }

        /// <summary>
        /// Gets or sets the path from an item to its dependent value.
        /// </summary>
        public string DependentValuePath
        {
            get { return series.DependentValuePath; }
            set { series.DependentValuePath = value; }
        }

        /// <summary>
        /// Gets or sets the style of the data points.
        /// </summary>
        public Style DataPointStyle
        {
            get { return series.DataPointStyle; }
            set { series.DataPointStyle = value; }
        }

        /// <summary>
        /// Gets or sets how long points take to move; this stand-in moves them at once.
        /// </summary>
        public TimeSpan TransitionDuration
        {
            get { return series.TransitionDuration; }
            set { series.TransitionDuration = value; }
        }
    }

    /// <summary>
    /// One item of a series, shown by its template, with the item as DataContext.
    /// </summary>
    public abstract class DataPoint : Control
    {
        /// <summary>
        /// Identifies the IndependentValue dependency property.
        /// </summary>
        public static readonly DependencyProperty IndependentValueProperty = DependencyProperty.Register("IndependentValue", typeof(object), typeof(DataPoint), new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// Identifies the DependentValue dependency property.
        /// </summary>
        public static readonly DependencyProperty DependentValueProperty = DependencyProperty.Register("DependentValue", typeof(object), typeof(DataPoint), new PropertyMetadata(null, OnValueChanged));

        static DataPoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPoint), new FrameworkPropertyMetadata(typeof(DataPoint)));
        }

        /// <summary>
        /// Gets or sets the independent value.
        /// </summary>
        public object IndependentValue
        {
            get { return GetValue(IndependentValueProperty); }
            set { SetValue(IndependentValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dependent value.
        /// </summary>
        public IComparable DependentValue
        {
            get { return GetValue(DependentValueProperty) as IComparable; }
            set { SetValue(DependentValueProperty, value); }
        }

        /// <summary>
        /// Gets the independent value shown.
        /// </summary>
        public object ActualIndependentValue
        {
            get { return IndependentValue; }
        }

        /// <summary>
        /// Gets the dependent value shown.
        /// </summary>
        public IComparable ActualDependentValue
        {
            get { return DependentValue; }
        }

        /// <summary>
        /// Gets the series the point belongs to.
        /// </summary>
        public DataPointSeries ParentSeries { get; internal set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataPoint)d).ParentSeries?.ChartHost?.Invalidate();
        }
    }

    /// <summary>
    /// A point of a line series.
    /// </summary>
    public class LineDataPoint : DataPoint
    {
        static LineDataPoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineDataPoint), new FrameworkPropertyMetadata(typeof(LineDataPoint)));
        }
    }

    /// <summary>
    /// A point of a scatter series.
    /// </summary>
    public class ScatterDataPoint : DataPoint
    {
        static ScatterDataPoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScatterDataPoint), new FrameworkPropertyMetadata(typeof(ScatterDataPoint)));
        }
    }

    /// <summary>
    /// A block of a column series.
    /// </summary>
    public class ColumnDataPoint : DataPoint
    {
    }

    /// <summary>
    /// A block of a bar series.
    /// </summary>
    public class BarDataPoint : DataPoint
    {
    }

    /// <summary>
    /// A point of an area series.
    /// </summary>
    public class AreaDataPoint : DataPoint
    {
    }
}

namespace System.Windows.Controls.DataVisualization.Charting.Compatible
{
    /// <summary>
    /// A line series that takes its data through its series definition.
    /// </summary>
    public class LineSeries : DefinitionSeries
    {
        /// <summary>
        /// Identifies the PolylineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty PolylineStyleProperty = Charting.LineSeries.PolylineStyleProperty.AddOwner(typeof(LineSeries),
            new PropertyMetadata(null, (d, e) => ((LineSeries)d).Part.SetValue(Charting.LineSeries.PolylineStyleProperty, e.NewValue ?? DependencyProperty.UnsetValue)));

        /// <summary>
        /// Gets or sets the style of the polyline.
        /// </summary>
        public Style PolylineStyle
        {
            get { return (Style)GetValue(PolylineStyleProperty); }
            set { SetValue(PolylineStyleProperty, value); }
        }

        /// <summary>
        /// Draws with a line series.
        /// </summary>
        protected override DataPointSeries CreateSeries()
        {
            return new Charting.LineSeries();
        }
    }

    /// <summary>
    /// A scatter series that takes its data through its series definition.
    /// </summary>
    public class ScatterSeries : DefinitionSeries
    {
        /// <summary>
        /// Draws with a scatter series.
        /// </summary>
        protected override DataPointSeries CreateSeries()
        {
            return new Charting.ScatterSeries();
        }
    }

    /// <summary>
    /// A series drawn as the area between its line and the dependent axis's origin.
    /// </summary>
    public class AreaSeries : LineAreaBaseSeries<AreaDataPoint>
    {
        /// <summary>
        /// Identifies the Geometry dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(AreaSeries));

        /// <summary>
        /// Identifies the PathStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty PathStyleProperty = DependencyProperty.Register("PathStyle", typeof(Style), typeof(AreaSeries));

        static AreaSeries()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AreaSeries), new FrameworkPropertyMetadata(typeof(AreaSeries)));
        }

        /// <summary>
        /// Gets the outline of the area, in plot-area pixels.
        /// </summary>
        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            private set { SetValue(GeometryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the path that fills the area.
        /// </summary>
        public Style PathStyle
        {
            get { return (Style)GetValue(PathStyleProperty); }
            set { SetValue(PathStyleProperty, value); }
        }

        internal override bool FillsToOrigin
        {
            get { return true; }
        }

        /// <summary>
        /// Outlines the area: down from the first point to the origin line, along it, and up to the
        /// last point.
        /// </summary>
        protected override void UpdateShapeFromPoints(IEnumerable<Point> points)
        {
            var line = points.ToList();
            var geometry = new StreamGeometry();
            if (line.Count > 1)
            {
                double origin = OriginCoordinate();
                bool vertical = ActualIndependentAxis.Orientation == AxisOrientation.Y;
                Func<Point, Point> toOrigin = p => vertical ? new Point(origin, p.Y) : new Point(p.X, PlotSize.Height - origin);
                using (var context = geometry.Open())
                {
                    context.BeginFigure(toOrigin(line[0]), true, true);
                    context.PolyLineTo(line.Concat(new[] { toOrigin(line[line.Count - 1]) }).ToList(), true, false);
                }
            }

            geometry.Freeze();
            Geometry = geometry;
        }
    }
}
