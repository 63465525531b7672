// Stand-in for the WPF Toolkit charting library: the chart control, its title, legend and edge panel.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.DataVisualization.Charting.Primitives;
using System.Windows.Threading;

[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>
    /// The title of a chart or an axis.
    /// </summary>
    public class Title : ContentControl
    {
        static Title()
        {
            HorizontalAlignmentProperty.OverrideMetadata(typeof(Title), new FrameworkPropertyMetadata(HorizontalAlignment.Center));
        }
    }

    /// <summary>
    /// The legend of a chart: its title above its items.
    /// </summary>
    public class Legend : ItemsControl
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Legend));

        static Legend()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Legend), new FrameworkPropertyMetadata(typeof(Legend)));
        }

        /// <summary>
        /// Gets or sets the title shown above the items.
        /// </summary>
        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A chart: its template holds a title, a legend and an EdgePanel named "ChartArea", into which the
    /// chart puts its axes (at the edges) and its series (over the plot area).
    /// </summary>
    public class Chart : Control
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Chart));

        /// <summary>
        /// Identifies the TitleStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register("TitleStyle", typeof(Style), typeof(Chart));

        /// <summary>
        /// Identifies the LegendTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendTitleProperty = DependencyProperty.Register("LegendTitle", typeof(object), typeof(Chart));

        /// <summary>
        /// Identifies the LegendStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendStyleProperty = DependencyProperty.Register("LegendStyle", typeof(Style), typeof(Chart));

        /// <summary>
        /// Identifies the ChartAreaStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartAreaStyleProperty = DependencyProperty.Register("ChartAreaStyle", typeof(Style), typeof(Chart));

        /// <summary>
        /// Identifies the PlotAreaStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty PlotAreaStyleProperty = DependencyProperty.Register("PlotAreaStyle", typeof(Style), typeof(Chart));

        private readonly List<UIElement> placed = new List<UIElement>();
        private Panel placedPanel;
        private EdgePanel chartArea;
        private bool refreshPending;

        static Chart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(typeof(Chart)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Chart"/> class.
        /// </summary>
        public Chart()
        {
            Axes = new ObservableCollection<IAxis>();
            Series = new ObservableCollection<ISeries>();
            ActualAxes = new ReadOnlyCollection<IAxis>(Axes);
            Axes.CollectionChanged += (s, e) => Place();
            Series.CollectionChanged += (s, e) => Place();
        }

        /// <summary>
        /// Gets the axes of the chart.
        /// </summary>
        public ObservableCollection<IAxis> Axes { get; }

        /// <summary>
        /// Gets the axes in use, which are the chart's axes.
        /// </summary>
        public ReadOnlyCollection<IAxis> ActualAxes { get; }

        /// <summary>
        /// Gets the series of the chart.
        /// </summary>
        public ObservableCollection<ISeries> Series { get; }

        /// <summary>
        /// Gets or sets the style of the title.
        /// </summary>
        public Style TitleStyle
        {
            get { return (Style)GetValue(TitleStyleProperty); }
            set { SetValue(TitleStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the legend.
        /// </summary>
        public Style LegendStyle
        {
            get { return (Style)GetValue(LegendStyleProperty); }
            set { SetValue(LegendStyleProperty, value); }
        }

        /// <summary>
        /// Gets every series that draws points, including those inside definition series.
        /// </summary>
        internal IEnumerable<DataPointSeries> AllSeries
        {
            get { return Series.OfType<Series>().SelectMany(s => s.Parts); }
        }

        /// <summary>
        /// Finds the chart area of the new template and moves the axes and series into it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            chartArea = GetTemplateChild("ChartArea") as EdgePanel;
            Place();
        }

        /// <summary>
        /// Asks for the axis ranges and point positions to be worked out again once the current
        /// changes are done.
        /// </summary>
        internal void Invalidate()
        {
            if (!refreshPending)
            {
                refreshPending = true;
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(Refresh));
            }
        }

        private void Refresh()
        {
            refreshPending = false;
            var series = AllSeries.ToList();
            foreach (var axis in Axes.OfType<DisplayAxis>())
            {
                axis.Update(series);
            }

            foreach (var s in series)
            {
                s.InvalidateArrange();
            }
        }

        /// <summary>
        /// Keeps the chart area's children in step with the axes (and their grid lines) and series.
        /// </summary>
        private void Place()
        {
            var wanted = new List<UIElement>();
            foreach (var axis in Axes.OfType<DisplayAxis>())
            {
                wanted.Add(axis);
                wanted.Add(axis.GridLines);
            }

            wanted.AddRange(Series.OfType<Series>());
            foreach (var element in placed.Where(e => placedPanel != chartArea || !wanted.Contains(e)).ToList())
            {
                placedPanel?.Children.Remove(element);
                placed.Remove(element);
                SetHost(element, null);
            }

            placedPanel = chartArea;
            foreach (var element in wanted.Where(e => !placed.Contains(e)).ToList())
            {
                chartArea?.Children.Add(element);
                placed.Add(element);
                SetHost(element, this);
            }

            Invalidate();
        }

        private static void SetHost(UIElement element, Chart host)
        {
            if (element is Axis)
            {
                ((Axis)element).Host = host;
            }
            else if (element is Series)
            {
                ((Series)element).Host = host;
            }
        }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting.Primitives
{
    /// <summary>
    /// Puts each axis along the edge its location names (axes on one edge stack outwards) and every
    /// other child over the rectangle left in the middle, the plot area.
    /// </summary>
    public class EdgePanel : Panel
    {
        /// <summary>
        /// Measures the axes, then the other children with the size left in the middle.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var edges = new double[4];
            foreach (var axis in InternalChildren.OfType<Axis>())
            {
                axis.Measure(availableSize);
                edges[axis.EdgeIndex] += axis.Thickness;
            }

            double width = double.IsInfinity(availableSize.Width) ? edges[0] + edges[2] : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? edges[1] + edges[3] : availableSize.Height;
            var centre = new Size(Math.Max(0, width - edges[0] - edges[2]), Math.Max(0, height - edges[1] - edges[3]));
            foreach (UIElement child in InternalChildren)
            {
                if (!(child is Axis))
                {
                    child.Measure(centre);
                }
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Arranges the axes around the plot area, telling each its length, then the other children
        /// over the plot area.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var axes = InternalChildren.OfType<Axis>().ToList();
            var edges = new double[4];
            foreach (var axis in axes)
            {
                edges[axis.EdgeIndex] += axis.Thickness;
            }

            var centre = new Rect(edges[0], edges[1], Math.Max(0, finalSize.Width - edges[0] - edges[2]), Math.Max(0, finalSize.Height - edges[1] - edges[3]));
            var used = new double[4];
            foreach (var axis in axes)
            {
                int edge = axis.EdgeIndex;
                double thickness = axis.Thickness;
                axis.Length = axis.Orientation == AxisOrientation.Y ? centre.Height : centre.Width;
                Rect slot;
                if (edge == 0)
                {
                    slot = new Rect(centre.Left - used[0] - thickness, centre.Top, thickness, centre.Height);
                }
                else if (edge == 1)
                {
                    slot = new Rect(centre.Left, centre.Top - used[1] - thickness, centre.Width, thickness);
                }
                else if (edge == 2)
                {
                    slot = new Rect(centre.Right + used[2], centre.Top, thickness, centre.Height);
                }
                else
                {
                    slot = new Rect(centre.Left, centre.Bottom + used[3], centre.Width, thickness);
                }

                used[edge] += thickness;
                axis.Arrange(slot);
            }

            foreach (UIElement child in InternalChildren)
            {
                if (!(child is Axis))
                {
                    child.Arrange(centre);
                }
            }

            return finalSize;
        }
    }
}
