/*
 * Builds and rebuilds a WPF Toolkit chart from an IBarLineColumnVM view model, taking its series,
 * axis limits, titles and visibility mostly through bindings whose paths start at this control's
 * ChartVM property. ResetChart drives the rebuild: it tears down the old chart, creates a new one
 * from the control's XAML resources, attaches one x and one y axis chosen by XAxisType and
 * YAxisType, and fills it with target and then measured series. The view model's clear request, a
 * change of axis type and a new view model each trigger that rebuild, while BaseChart's series
 * hooks only replace the series under one name prefix. A ChartVMChanging flag keeps the property
 * callbacks and ResetChart from running while the view model is being swapped. Trend lines live in
 * their own list and are redrawn after every arrange pass, and mouse handlers support dragging
 * interactive points and columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using LineSeries = System.Windows.Controls.DataVisualization.Charting.Compatible.LineSeries;
using ScatterSeries = System.Windows.Controls.DataVisualization.Charting.Compatible.ScatterSeries;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LineChart.xaml
    /// </summary>
    public partial class LineChart : BaseChart
    {
        #region Fields (30) 

        /// <summary>
        /// Identifies the TrendLinesInfo dependency property.
        /// </summary>
        public static DependencyProperty TrendLinesInfoProperty =
			DependencyProperty.Register("TrendLinesInfo", typeof(List<TrendLineInfo>), typeof(LineChart),
			new PropertyMetadata(TrendLinesChagned));

        /// <summary>
        /// Identifies the XAxisType dependency property.
        /// </summary>
        public static DependencyProperty XAxisTypeProperty =
			DependencyProperty.Register("XAxisType", typeof(AxisType), typeof(LineChart),
			new PropertyMetadata(AxisType.Category, AxisTypeChagned));

        /// <summary>
        /// Identifies the YAxisType dependency property.
        /// </summary>
        public static DependencyProperty YAxisTypeProperty =
			DependencyProperty.Register("YAxisType", typeof(AxisType), typeof(LineChart),
			new PropertyMetadata(AxisType.Linear, AxisTypeChagned));

        /// <summary>
        /// Fraction removed from each colour channel when GetBrushColorOnName dims a brush; 0.4
        /// leaves 60% of every channel value.
        /// </summary>
        private static float dimPercent = 0.4f;

        /// <summary>
        /// The chart VM.
        /// </summary>
        private IBarLineColumnVM _ChartVM;

        /// <summary>
        /// Used to optimize data binding performance because most elements rarely change
        /// </summary>
        private IRangeAxis _DependentAxis;

        /// <summary>
        /// The main_ chart_ plot area.
        /// </summary>
        protected Grid _MainChartPlotArea;

        /// <summary>
        /// The _ main_ chart_ plot area foreground.
        /// </summary>
        protected Grid _MainChartPlotAreaForeground;

        /// <summary>
        /// The movingPoint.
        /// </summary>
        private bool movingPoint;

        /// <summary>
        /// Trend lines currently drawn over the chart; ResetTrendLines rebuilds this list from
        /// TrendLinesInfo and ArrangeOverride redraws every entry after each arrange pass.
        /// </summary>
        protected List<TrendLine> ChartTrendLines = new List<TrendLine>();
        /// <summary>
        /// Six cached axes, one per axis type for each direction; SetAxes picks one x and one y
        /// from them, and DestroyChartAxis replaces any that were attached to a torn-down chart
        /// with a new instance carrying the same label style.
        /// </summary>
        private LogarithmicAxis yLogAxis = new LogarithmicAxis();
        private LinearAxis yLinearAxis = new LinearAxis();
        private CategoryAxis yCatAxis = new CategoryAxis();

        private LogarithmicAxis xLogAxis = new LogarithmicAxis();
        private LinearAxis xLinearAxis = new LinearAxis();
        private CategoryAxis xCatAxis = new CategoryAxis();
        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="LineChart"/> class.
        /// </summary>
        public LineChart(
            )
        {

            this.yLogAxis = new LogarithmicAxis();
            this.yLinearAxis = new LinearAxis();
            this.yCatAxis = new CategoryAxis();
            this.xLogAxis = new LogarithmicAxis();
            this.xLinearAxis = new LinearAxis();
            this.xCatAxis = new CategoryAxis();

            this.InitializeComponent();

            // FindResource only sees the XAML resources once InitializeComponent has loaded them,
            // so the label styles are assigned here and not in the field initializers; each style
            // is shared by the x and y axis of the same type.
            var linearAxisStyle = this.FindResource("LinearAxisStyle") as Style;
            this.xLinearAxis.AxisLabelStyle = linearAxisStyle;
            this.yLinearAxis.AxisLabelStyle = linearAxisStyle;

            var catAxisStyle = this.FindResource("CategoryAxisStyle") as Style;
            this.xCatAxis.AxisLabelStyle = catAxisStyle;
            this.yCatAxis.AxisLabelStyle = catAxisStyle;

            var logAxisStyle = this.FindResource("LogAxisStyle") as Style;
            this.xLogAxis.AxisLabelStyle = logAxisStyle;
            this.yLogAxis.AxisLabelStyle = logAxisStyle;

            /************** TrendLines ************/
            this.SetBinding(TrendLinesInfoProperty, new Binding("ChartVM.TrendLines") { Source = this });

            /********** Bindings ************/
            this.SetBinding(BaseChart.TargetSeriesDataProperty, new Binding("ChartVM.TargetBindings") { Source = this });
            // These bindings use this control as source with paths that start at ChartVM, so they
            // read whichever view model ChartVM currently holds and follow it when it is replaced.
            this.SetBinding(BaseChart.MeasuredSeriesDataProperty, new Binding("ChartVM.MeasuredBindings") { Source = this });

            // AxisTypes
            this.SetBinding(LineChart.XAxisTypeProperty, new Binding("ChartVM.XAxisType") { Source = this });
            // A change to either axis type runs AxisTypeChagned, which rebuilds the whole chart,
            // because a different axis object has to be attached rather than the existing one
            // reconfigured.
            this.SetBinding(LineChart.YAxisTypeProperty, new Binding("ChartVM.YAxisType") { Source = this });

            // With ChartVM still null at construction this only clears MainChart and SecondChart,
            // so no chart exists until a view model arrives.
            this.ResetChart();

            var control = new Control();
        }

        #endregion Constructors 

        #region Properties (10) 

        /// <summary>
        /// Gets or sets the MainChart
        /// </summary>
        public Chart MainChart
        {
            get
            {
                return this._MainChart;
            }

            protected set
            {
                // The outgoing chart is removed from LayoutRoot only when a different chart is
                // assigned and the old one is still a child there; assigning null leaves
                // LayoutRoot without a chart.
                if (this._MainChart != value && this._MainChart != null && this.LayoutRoot.Children.Contains(this._MainChart))
                {
                    this.LayoutRoot.Children.Remove(this._MainChart);
                }

                this._MainChart = value;
                if (this._MainChart != null)
                {
                    this.LayoutRoot.Children.Add(this._MainChart);
                }

                this.OnPropertyChanged("MainChart");
            }
        }

        /// <summary>
        /// Gets or sets SecondChart.
        /// </summary>
        public Chart SecondChart { get; set; }

        /// <summary>
        /// Gets or sets the MainChartPlotArea.
        /// </summary>
        public Grid MainChartPlotArea
        {
            get
            {
                return this._MainChartPlotArea;
            }

            protected set
            {
                if (this._MainChartPlotArea != value)
                {
                    this._MainChartPlotArea = value;
                    this.OnPropertyChanged("MainChartPlotArea");
                }
            }
        }

        /// <summary>
        /// Gets or sets the MainChartPlotAreaForeground.
        /// </summary>
        public Grid MainChartPlotAreaForeground
        {
            get
            {
                return this._MainChartPlotAreaForeground;
            }

            protected set
            {
                if (this._MainChartPlotAreaForeground != value)
                {
                    this._MainChartPlotAreaForeground = value;
                    this.OnPropertyChanged("MainChartPlotAreaForeground");
                }
            }
        }

        /// <summary>
        /// Gets or sets the TrendLinesInfo CLR property.
        /// </summary>
        public List<TrendLineInfo> TrendLinesInfo
        {
            get { return (List<TrendLineInfo>)this.GetValue(TrendLinesInfoProperty); }
            set { this.SetValue(TrendLinesInfoProperty, value); }
        }

        /// <summary>
        /// The trend lines chagned.
        /// </summary>
        /// <param name="propertyOwner">
        /// The property owner.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void TrendLinesChagned(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            // While ChartVMChanging is set, trend-line changes are ignored so nothing is rebuilt
            // against a half-swapped view model.
            if (propertyOwner is LineChart && !(propertyOwner as LineChart).ChartVMChanging)
            {
                (propertyOwner as LineChart).ResetTrendLines();
            }
        }

        /// <summary>
        /// Gets or sets the XAxisType CLR property.
        /// </summary>
        public AxisType XAxisType
        {
            get { return (AxisType)this.GetValue(XAxisTypeProperty); }
            set { this.SetValue(XAxisTypeProperty, value); }
        }

        /// <summary>
        /// The axis type chagned.
        /// </summary>
        /// <param name="propertyOwner">
        /// The property owner.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void AxisTypeChagned(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            // Same guard as for trend lines; outside a view-model swap an axis type change
            // rebuilds the chart through ResetChart.
            if (propertyOwner is LineChart && !(propertyOwner as LineChart).ChartVMChanging)
            {
                (propertyOwner as LineChart).ResetChart();
            }
        }

        /// <summary>
        /// Gets or sets the YAxisType CLR property.
        /// </summary>
        public AxisType YAxisType
        {
            get { return (AxisType)this.GetValue(YAxisTypeProperty); }
            set { this.SetValue(YAxisTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DependentAxis
        /// </summary>
        public IRangeAxis DependentAxis
        {
            get
            {
                return this._DependentAxis;
            }

            set
            {
                if (this._DependentAxis != value)
                {
                    this._DependentAxis = value;
                    this.OnPropertyChanged("DependentAxis");
                }
            }
        }
        #endregion Properties 
        #region Methods

        /// <summary>
        /// Gets or sets the ChartVM
        /// </summary>
        public IBarLineColumnVM ChartVM
        {
            get
            {
                return this._ChartVM;
            }

            set
            {
                // Assigning the view model already held does nothing, so no rebuild or
                // notification happens.
                if (this._ChartVM != value)
                {
                    // The flag makes ResetChart and both property callbacks return early, so
                    // unhooking, swapping and hooking run without intermediate rebuilds; the
                    // single ResetChart below then builds the chart once for the new view model.
                    this.ChartVMChanging = true;
                    // RemoveChartVM reads ChartVM, so it must run before the field changes to
                    // unhook the outgoing view model; SetupChartVM then hooks the incoming one.
                    RemoveChartVM();
                    this._ChartVM = value;
                    SetupChartVM();

                    this.ChartVMChanging = false;

                    this.ResetChart();

                    this.OnPropertyChanged("ChartVM");
                }
            }
        }

        /// <summary>
        /// Content arrange override to redraw the trend lines
        /// </summary>
        /// <param name="arrangeBounds">Width and height constraints for the element</param>
        /// <returns>The arranged width and height of the element</returns>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // Trend lines are redrawn after the base arrange, so each redraw sees the size the
            // chart has just been given.
            var baseRet = base.ArrangeOverride(arrangeBounds);
            foreach (var line in this.ChartTrendLines)
            {
                line.RedrawLine();
            }
            return baseRet;
        }

        /// <summary>
        /// The remove chart VM.
        /// </summary>
        private void RemoveChartVM()
        {
            // When no view model was set yet there is nothing to unhook.
            if (this.ChartVM != null)
            {
                this.ChartVM.ClearAllOldSeriesRequest -= this.ChartVM_ClearAllOldSeriesRequest;
            }
        }

        /// <summary>
        /// The setup chart VM.
        /// </summary>

        private void SetupChartVM()
        {
            if (this.ChartVM != null)
            {
                // Each clear request from the view model rebuilds axes and series through
                // ResetChart.
                this.ChartVM.ClearAllOldSeriesRequest += this.ChartVM_ClearAllOldSeriesRequest;
            }
        }

        /// <summary>
        /// The update content.
        /// </summary>
        private void ResetChart()
        {
            // Does nothing during a view-model swap; the ChartVM setter calls this again once the
            // swap is complete.
            if (!this.ChartVMChanging)
            {
                // Null out any pointers to extraneous items so they can be GCed
                this.DestroyChart(this.MainChart);
                // SecondChart is destroyed and cleared too, but only MainChart is rebuilt below,
                // so SecondChart is null after every reset.
                this.DestroyChart(this.SecondChart);
                this.MainChart = null;
                this.SecondChart = null;

                if (this.ChartVM != null)
                {
                    // MainChart's setter puts the new chart into LayoutRoot; axes must be attached
                    // before series, because GetSeries reads Axes[0] and Axes[1] from the chart.
                    this.MainChart = this.CreateChart();

                    LineChart.SetAxes(this, this.MainChart, true);
                    // SetAxes adds the y axis second, so index 1 is the value axis exposed as
                    // DependentAxis.
                    this.DependentAxis = this.MainChart.Axes[1] as IRangeAxis;

                    // Target series go in before measured series; each call only replaces series
                    // whose name starts with its own prefix, so the two groups do not remove each
                    // other.
                    this.SetSeries(
                        StaticChartInfo.TargetSeriesPrefix,
                        this.MainChart,
                        this.TargetSeriesData,
                        false);
                    this.SetSeries(
                        StaticChartInfo.MeasuredSeriesPrefix,
                        this.MainChart,
                        this.MeasuredSeriesData,
                        false);

                }
            }
        }

        /// <summary>
        /// The destroy chart.
        /// </summary>
        /// <param name="oldChart">The old chart.</param>
        private void DestroyChart(Chart oldChart)
        {
            if (oldChart != null)
            {
                // UnBindSeries is called for each DefinitionSeries before the series collection is
                // emptied; the axes are torn down afterwards.
                foreach (ISeries currSeries in oldChart.Series)
                {
                    if (currSeries is DefinitionSeries)
                    {
                        this.UnBindSeries(currSeries as DefinitionSeries);
                    }
                }

                #region Clear all series and Axis
                oldChart.Series.Clear();
                #endregion

                LineChart.DestroyChartAxis(this, oldChart);

            }
        }

        /// <summary>
        /// The destroy all axis.
        /// </summary>
        /// <param name="lineChart">The line chart.</param>
        /// <param name="oldChart">The old chart.</param>
        private static void DestroyChartAxis(LineChart lineChart, Chart oldChart)
        {
            if (oldChart != null)
            {
                // The axes are copied to an array before Axes.Clear so the loop still has them
                // after the collection is emptied; axes that are not Axis instances are only
                // removed.
                var axis = oldChart.Axes.ToArray();
                oldChart.Axes.Clear();
                foreach (IAxis currAxis in axis)
                {
                    var tempAxis = currAxis as Axis;
                    if (tempAxis != null)
                    {
                        // Writing the current Location and Orientation back stores them as local
                        // values, which replaces their one-way bindings, so the axis keeps its
                        // last placement when ClearAllBindings runs below.
                        var tempLocation = tempAxis.Location;
                        tempAxis.Location = tempLocation;
                        var tempOrientation = tempAxis.Orientation;
                        tempAxis.Orientation = tempOrientation;

                        // Each cached field that held this axis gets a new instance with the same
                        // label style, so the next SetAxes binds a new axis and never one that sat
                        // in the old chart.
                        if (tempAxis == lineChart.xLinearAxis)
                        {
                            lineChart.xLinearAxis = new LinearAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("LinearAxisStyle") as Style
                            };
                        }

                        if (tempAxis == lineChart.yLinearAxis)
                        {
                            lineChart.yLinearAxis = new LinearAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("LinearAxisStyle") as Style
                            };
                        }

                        if (tempAxis == lineChart.xCatAxis)
                        {
                            lineChart.xCatAxis = new CategoryAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("CategoryAxisStyle") as Style
                            };
                        }

                        if (tempAxis == lineChart.yCatAxis)
                        {
                            lineChart.yCatAxis = new CategoryAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("CategoryAxisStyle") as Style
                            };
                        }

                        if (tempAxis == lineChart.xLogAxis)
                        {
                            lineChart.xLogAxis = new LogarithmicAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("LogAxisStyle") as Style
                            };
                        }

                        if (tempAxis == lineChart.yLogAxis)
                        {
                            lineChart.yLogAxis = new LogarithmicAxis()
                            {
                                AxisLabelStyle = lineChart.FindResource("LogAxisStyle") as Style
                            };
                        }

                        // Clears the remaining bindings on the detached axis, so it no longer
                        // follows ChartVM.
                        BindingOperations.ClearAllBindings(tempAxis);
                    }
                }
            }
        }

        /// <summary>
        /// The create chart.
        /// </summary>
        /// <returns>Returns a new chart</returns>
        private Chart CreateChart()
        {
            var tempChart = new Chart();
            // The chart's template, title style and legend style come from this control's
            // resources by key; a missing key leaves the property null.
            tempChart.Template = this.Resources["ChartControlTemplate1"] as ControlTemplate;

            tempChart.Name = "_MainChart";
            tempChart.TitleStyle = this.Resources["TitleStyle1"] as Style;
            tempChart.LegendStyle = this.Resources["LegendStyle1"] as Style;

            // ApplyTemplate builds the template's visual tree now, so the FindName calls below can
            // find PlotArea and PlotAreaForeground; a missing part sets the property to null.
            tempChart.ApplyTemplate();

            this.MainChartPlotArea = tempChart.Template.FindName("PlotArea", tempChart) as Grid;
            this.MainChartPlotAreaForeground = tempChart.Template.FindName("PlotAreaForeground", tempChart) as Grid;

            // The title binds with the view model itself as source, not through ChartVM on this
            // control, so it stays with the view model present when the chart was made; a ChartVM
            // change rebuilds the chart anyway.
            BindingOperations.SetBinding(tempChart,
                Chart.TitleProperty,
                new Binding("LineChartWindow.ChartTitle") { Source = this.ChartVM });

            return tempChart;
        }

        private void ResetTrendLines()
        {


            // Old lines are taken off the chart before the list is cleared; a null TrendLinesInfo
            // leaves the chart with no trend lines.
            foreach (var line in this.ChartTrendLines)
            {
                line.RemoveFromChart();
            }
            this.ChartTrendLines.Clear();

            if (this.TrendLinesInfo != null)
            {
                foreach (var info in this.TrendLinesInfo)
                {
                    // Each line is drawn as soon as it is created; later layouts redraw it through
                    // ArrangeOverride.
                    var line = new TrendLine(this, info.TrendValue, Util.GetWPF_Color(info.TrendColor));
                    this.ChartTrendLines.Add(line);
                    line.RedrawLine();
                }
            }
        }


        /// <summary>
        /// The chart vm_ clear all old series request.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ChartVM_ClearAllOldSeriesRequest(object sender, EventArgs e)
        {
            this.ResetChart();
        }
        /// <summary>
        /// Sets the axes for the chart.
        /// </summary>
        /// <param name="lineChart">The _ line chart.</param>
        /// <param name="chart">The chart.</param>
        /// <param name="bindGridLines">The bind grid lines.</param>
        protected static void SetAxes(LineChart lineChart, Chart chart, bool bindGridLines)
        {
            // Null out any pointers to extraneous items so they can be GCed
            LineChart.DestroyChartAxis(lineChart, chart);

            Axis xAxis;
            // Linear and Log10 axes get Min, Max and Tick bound one-way from the view model's X
            // axis properties; any other type falls through to the category axis, which has no
            // numeric range and only gets its grid-line setting.
            if (lineChart.XAxisType == AxisType.Linear)
            {
                lineChart.xLinearAxis.SetBinding(NumericAxis.MinimumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Min") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.xLinearAxis.SetBinding(NumericAxis.MaximumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Max") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.xLinearAxis.SetBinding(LinearAxis.IntervalProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Tick") { Source = lineChart, Mode = BindingMode.OneWay });

                // When bindGridLines is false the grid lines are switched off with a fixed value
                // instead of following ShowGridlines.
                if (bindGridLines)
                {
                    lineChart.xLinearAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.xLinearAxis.ShowGridLines = false;
                }

                xAxis = lineChart.xLinearAxis;

            }
            else if (lineChart.XAxisType == AxisType.Log10)
            {
                lineChart.xLogAxis.SetBinding(NumericAxis.MinimumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Min") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.xLogAxis.SetBinding(NumericAxis.MaximumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Max") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.xLogAxis.SetBinding(LinearAxis.IntervalProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.Tick") { Source = lineChart, Mode = BindingMode.OneWay });

                if (bindGridLines)
                {
                    lineChart.xLogAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.xLogAxis.ShowGridLines = false;
                }

                xAxis = lineChart.xLogAxis;
            }
            else
            {
                if (bindGridLines)
                {
                    lineChart.xCatAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.X.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.xCatAxis.ShowGridLines = false;
                }


                xAxis = lineChart.xCatAxis;
            }

            // Horizontal charts bind the x axis's Width to ShowAxis through the converter, other
            // charts its Height; the y axis below gets the opposite dimension.
            if (lineChart.ChartVM.IsHorizontal)
            {
                xAxis.SetBinding(FrameworkElement.WidthProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.X.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });
            }
            else
            {
                xAxis.SetBinding(FrameworkElement.HeightProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.X.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });
            }

            Axis yAxis;
            // Mirrors the x branch with the Y axis properties; the Width or Height binding set in
            // the linear and log branches is settled by the orientation block below, which clears
            // the unwanted dimension and binds the other.
            if (lineChart.YAxisType == AxisType.Linear)
            {
                lineChart.yLinearAxis.SetBinding(NumericAxis.MinimumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Min") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.yLinearAxis.SetBinding(NumericAxis.MaximumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Max") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.yLinearAxis.SetBinding(LinearAxis.IntervalProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Tick") { Source = lineChart, Mode = BindingMode.OneWay });

                if (bindGridLines)
                {
                    lineChart.yLinearAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.yLinearAxis.ShowGridLines = false;
                }

                lineChart.yLinearAxis.SetBinding(FrameworkElement.WidthProperty,
                    new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });


                yAxis = lineChart.yLinearAxis;
            }
            else if (lineChart.YAxisType == AxisType.Log10)
            {
                lineChart.yLogAxis.SetBinding(NumericAxis.MinimumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Min") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.yLogAxis.SetBinding(NumericAxis.MaximumProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Max") { Source = lineChart, Mode = BindingMode.OneWay });
                lineChart.yLogAxis.SetBinding(LinearAxis.IntervalProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.Tick") { Source = lineChart, Mode = BindingMode.OneWay });

                if (bindGridLines)
                {
                    lineChart.yLogAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.yLogAxis.ShowGridLines = false;
                }

                lineChart.yLogAxis.SetBinding(FrameworkElement.HeightProperty,
                    new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });


                yAxis = lineChart.yLogAxis;
            }
            else
            {
                if (bindGridLines)
                {
                    lineChart.yCatAxis.SetBinding(DisplayAxis.ShowGridLinesProperty, new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowGridlines") { Source = lineChart, Mode = BindingMode.OneWay });
                }
                else
                {
                    lineChart.yCatAxis.ShowGridLines = false;
                }



                yAxis = lineChart.yCatAxis;
            }

            // This visibility binding goes on the y axis chosen above, along the dimension that
            // matches its orientation.
            if (lineChart.ChartVM.IsHorizontal)
            {
                BindingOperations.ClearBinding(yAxis, FrameworkElement.WidthProperty);
                yAxis.SetBinding(FrameworkElement.HeightProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });
            }
            else
            {
                BindingOperations.ClearBinding(yAxis, FrameworkElement.HeightProperty);
                yAxis.SetBinding(FrameworkElement.WidthProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.Y.ShowAxis") { Source = lineChart, Converter = chart.FindResource("AxisConverterBoolToWidth") as IValueConverter });
            }


            // Chart X Position
            xAxis.SetBinding(Axis.LocationProperty,
                new Binding("ChartVM.IsHorizontal") { Source = lineChart, Converter = new IsHorizontalAxisLocation(), ConverterParameter = true });
            // Both axes take Location and Orientation from ChartVM.IsHorizontal; the converter
            // parameter is true for the x axis and false for the y axis, so the converters can
            // give the two axes different results from the same flag.
            xAxis.SetBinding(Axis.OrientationProperty,
                new Binding("ChartVM.IsHorizontal") { Source = lineChart, Converter = new IsHorizontalOrientation(), ConverterParameter = true });

            // Bind the horizontal axis
            yAxis.SetBinding(Axis.LocationProperty,
                new Binding("ChartVM.IsHorizontal") { Source = lineChart, Converter = new IsHorizontalAxisLocation(), ConverterParameter = false });
            yAxis.SetBinding(Axis.OrientationProperty,
               new Binding("ChartVM.IsHorizontal") { Source = lineChart, Converter = new IsHorizontalOrientation(), ConverterParameter = false });

            // Titles 
            yAxis.SetBinding(DisplayAxis.TitleProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.Y.AxisTitle") { Source = lineChart });
            // Each axis title follows AxisTitle of the matching X or Y axis properties.
            xAxis.SetBinding(DisplayAxis.TitleProperty,
                new Binding("ChartVM.LineChartWindow.AxisProp.X.AxisTitle") { Source = lineChart });

            // Adding x then y fixes the index order that DependentAxis, GetSeries and the mouse
            // handlers rely on.
            chart.Axes.Add(xAxis);
            chart.Axes.Add(yAxis);

        }

        /// <summary>
        /// The reset ots series data.
        /// </summary>
        protected override void ResetMeasuredSeriesData()
        {
            // Without a chart there is nothing to update here; the next ResetChart adds the
            // measured series itself.
            if (this.MainChart != null)
            {
                this.SetSeries(
                    StaticChartInfo.MeasuredSeriesPrefix,
                    this.MainChart,
                    this.MeasuredSeriesData,
                    false);
            }
        }
        #endregion Methods
        /// <summary>
        /// The reset target series data.
        /// </summary>
        protected override void ResetTargetSeriesData()
        {
            // Same as the measured case, for series named with the target prefix.
            if (this.MainChart != null)
            {
                this.SetSeries(
                    StaticChartInfo.TargetSeriesPrefix,
                    this.MainChart,
                    this.TargetSeriesData,
                    false);
            }
        }
        /// <summary>
        /// The set series.
        /// </summary>
        /// <param name="prefix">
        /// The prefix.
        /// </param>
        /// <param name="chart">
        /// The chart.
        /// </param>
        /// <param name="newBindings">
        /// The new bindings.
        /// </param>
        /// <param name="isInteractive">
        /// The is interactive.
        /// </param>
        protected void SetSeries(string prefix, Chart chart, List<SeriesBindingInfo> newBindings, bool isInteractive)
        {
            // Series are collected first and removed afterwards, because removing from
            // chart.Series inside its own foreach would change the collection during enumeration.
            List<ISeries> toRemove = new List<ISeries>();
            foreach (var serie in chart.Series)
            {
                // A series belongs to a prefix when the text before its first underscore equals
                // it; for prefix P, series named P_0 and P_1 are removed while Q_0 stays.
                if (serie is FrameworkElement && (serie as FrameworkElement).Name.Split('_')[0] == prefix)
                {
                    toRemove.Add(serie);
                }
            }

            foreach (var serie in toRemove)
            {
                this.UnBindSeries(serie);
                chart.Series.Remove(serie);
            }
            int count = 0;
            // Entries with a null binding, or with a display type GetSeries does not handle, are
            // skipped without using a number, so the kept series are numbered 0, 1, 2 without
            // gaps; the Tag keeps the SeriesBindingInfo for ScatterDataPointLoaded.
            foreach (SeriesBindingInfo bindingInfo in newBindings)
            {
                if (Util.GetBinding(bindingInfo) != null)
                {
                    var series = this.GetSeries(bindingInfo, chart, isInteractive);

                    if (series is FrameworkElement)
                    {
                        (series as FrameworkElement).Name = prefix + "_" + count;
                        (series as FrameworkElement).Tag = bindingInfo;
                        count++;
                        chart.Series.Add(series);
                    }
                }
            }
        }



        /// <summary>
        /// The get series.
        /// </summary>
        /// <param name="seriesInfo">
        /// The series info.
        /// </param>
        /// <param name="chart">
        /// The chart.
        /// </param>
        /// <param name="IsInteractive">
        /// The is interactive.
        /// </param>
        /// <returns>
        /// The <see cref="ISeries"/>.
        /// </returns>
        protected ISeries GetSeries(SeriesBindingInfo seriesInfo, Chart chart, bool IsInteractive)
        {
            ISeries series = null;

            // Each display type builds its series, sets its data point style and points it at
            // Axes[0] and Axes[1]; an unlisted type leaves series null.
            switch (seriesInfo.SeriesDisplayType)
            {
                case ChartStyle.PointPlot:
                    // Scatter series take the interactive or normal point style on their first
                    // definition; every SetSeries call shown passes false, so the normal style is
                    // the one used.
                    series = new ScatterSeries();

                    if (IsInteractive)
                    {
                        (series as DefinitionSeries).SeriesDefinitions[0].DataPointStyle = this.Resources["InteractiveScatterStyle"] as Style;
                    }
                    else
                    {
                        (series as DefinitionSeries).SeriesDefinitions[0].DataPointStyle = this.Resources["ScatterStyle"] as Style;
                    }

                    (series as ScatterSeries).IndependentAxis = chart.Axes[0];
                    (series as ScatterSeries).DependentRangeAxis = chart.Axes[1] as IRangeAxis;
                    break;
                case ChartStyle.Column:
                    series = new ColumnSeries();
                    if (IsInteractive)
                    {
                        (series as ColumnSeries).DataPointStyle = this.Resources["InteractiveColumnDataPointStyle"] as Style;
                    }
                    else
                    {
                        (series as DataPointSeries).DataPointStyle = this.Resources["ColumnDataPointStyle1"] as Style;
                    }
                    (series as ColumnSeries).IndependentAxis = chart.Axes[0];
                    (series as ColumnSeries).DependentRangeAxis = chart.Axes[1] as IRangeAxis;
                    break;
                case ChartStyle.Line:
                    series = new LineSeries();

                    // New styles based on the resource styles are built per series, so adding this
                    // series's stroke binding and dash setter leaves the shared resources
                    // unchanged.
                    Style lineDataPointStyle = new Style(typeof(LineDataPoint), this.Resources["NormalLineDataPoint"] as Style);

                    Style perfLineSeriesStyle = new Style(typeof(LineSeries), this.Resources["PerfNormalLineSeriesStyle"] as Style);
                    Style polylineSeriesStyle = new Style(typeof(Polyline), this.Resources["NormalPolyLineSeries"] as Style);

                    // The stroke comes from this series's SeriesColorInfo through the
                    // application-level converter; TryFindResource returns null if that resource
                    // is missing, leaving the binding without a converter.
                    var tempBinding = new Binding("SeriesColorInfo") { Source = seriesInfo, Converter = Application.Current.TryFindResource("LineChartBrushSeriesConverter") as IValueConverter };

                    polylineSeriesStyle.Setters.Add(new Setter(Shape.StrokeProperty, tempBinding));
                    if (seriesInfo.Dashed)
                    {
                        // A dash array of 6, 4 draws dashes six stroke widths long separated by
                        // gaps four stroke widths long.
                        polylineSeriesStyle.Setters.Add(new Setter(Polyline.StrokeDashArrayProperty, new DoubleCollection { 6, 4 }));
                    }
                    perfLineSeriesStyle.Setters.Add(new Setter(LineSeries.PolylineStyleProperty, polylineSeriesStyle));

                    (series as LineSeries).SeriesDefinitions[0].DataPointStyle = lineDataPointStyle;
                    (series as LineSeries).Style = perfLineSeriesStyle;
                    (series as LineSeries).IndependentAxis = chart.Axes[0];
                    (series as LineSeries).DependentRangeAxis = chart.Axes[1] as IRangeAxis;
                    break;

                // InteractiveLine takes its series and point looks entirely from resources, with
                // no per-series colour or dash.
                case ChartStyle.InteractiveLine:

                    series = new LineSeries();
                    (series as LineSeries).Style = this.Resources["InteractiveLineSeriesStyle"] as Style;
                    (series as LineSeries).SeriesDefinitions[0].DataPointStyle = this.Resources["InteractiveLineDataPoint"] as Style;
                    (series as LineSeries).IndependentAxis = chart.Axes[0];
                    (series as LineSeries).DependentRangeAxis = chart.Axes[1] as IRangeAxis;
                    break;

                case ChartStyle.BarPlot:
                    series = new BarSeries();
                    (series as BarSeries).DataPointStyle = this.Resources["BarDataPointStyle1"] as Style;
                    (series as BarSeries).DependentRangeAxis = chart.Axes[1] as IRangeAxis;
                    (series as BarSeries).IndependentAxis = chart.Axes[0];
                    break;
            }

            if (series != null)
            {
                // Definition-based series keep their data on SeriesDefinitions[0], while
                // DataPointSeries keep it on the series, so each check fills in items source,
                // value paths and transition time where that kind of series reads them.
                if (series is DefinitionSeries)
                {
                    (series as DefinitionSeries).SeriesDefinitions[0].TransitionDuration = seriesInfo.TransitionDuration;
                    (series as DefinitionSeries).SeriesDefinitions[0].SetBinding(SeriesDefinition.ItemsSourceProperty, Util.GetBinding(seriesInfo));
                    (series as DefinitionSeries).SeriesDefinitions[0].DependentValuePath = seriesInfo.DependentPath;
                    (series as DefinitionSeries).SeriesDefinitions[0].IndependentValuePath = seriesInfo.IndependentPath;
                    (series as DefinitionSeries).SeriesDefinitions[0].TransitionDuration = seriesInfo.TransitionDuration;
                }

                if (series is DataPointSeries)
                {
                    (series as DataPointSeries).TransitionDuration = seriesInfo.TransitionDuration;
                    (series as DataPointSeries).SetBinding(DataPointSeries.ItemsSourceProperty, Util.GetBinding(seriesInfo));
                    (series as DataPointSeries).DependentValuePath = seriesInfo.DependentPath;
                    (series as DataPointSeries).IndependentValuePath = seriesInfo.IndependentPath;
                    (series as DataPointSeries).TransitionDuration = seriesInfo.TransitionDuration;
                }
            }

            // Null for a display type not handled above; SetSeries then adds nothing.
            return series;
        }





        /// <summary>
        /// The get brush color on name.
        /// </summary>
        /// <param name="rect">
        /// The rect.
        /// </param>
        /// <param name="dim">
        /// The dim.
        /// </param>
        /// <returns>
        /// The <see cref="Brush"/>.
        /// </returns>
        public static Brush GetBrushColorOnName(Rectangle rect, bool dim = false)
        {
            IDefineMyColor colorData = null;

            // The rectangle's parent Grid is cast and its TemplatedParent's exact type compared,
            // so only ColumnDataPoint and BarDataPoint themselves supply IDefineMyColor data;
            // anything else, or data without that interface, gets gray.
            if (typeof(ColumnDataPoint) == (rect.Parent as Grid).TemplatedParent.GetType())
            {
                colorData = ((((rect.Parent as Grid).TemplatedParent as ColumnDataPoint).DataContext) as IDefineMyColor);
            }
            else if (typeof(BarDataPoint) == (rect.Parent as Grid).TemplatedParent.GetType())
            {
                colorData = ((((rect.Parent as Grid).TemplatedParent as BarDataPoint).DataContext) as IDefineMyColor);
            }

            SolidColorBrush solidBrush;

            if (colorData != null)
            {
                if (!dim)
                {
                    solidBrush = new SolidColorBrush(Color.FromRgb(colorData.PC_Red, colorData.PC_Green, colorData.PC_Blue));
                }
                else
                {
                    // Dimming multiplies each channel by 1 - dimPercent and floors it: a red of
                    // 201 becomes floor(201 × 0.6) = 120.
                    var red = (byte)Math.Floor(colorData.PC_Red * (1 - dimPercent));
                    var green = (byte)Math.Floor(colorData.PC_Green * (1 - dimPercent));
                    var blue = (byte)Math.Floor(colorData.PC_Blue * (1 - dimPercent));
                    solidBrush = new SolidColorBrush(Color.FromRgb(red, green, blue));
                }
            }
            else
            {
                solidBrush = new SolidColorBrush(Colors.Gray);
            }

            // Freezing makes the brush unmodifiable, which lets WPF share it across threads.
            solidBrush.Freeze();

            return solidBrush;
        }

        /// <summary>
        /// The interactive column root_ mouse enter.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void InteractiveColumnRoot_MouseEnter(
            object sender,
            System.Windows.Input.MouseEventArgs e)
        {
            (sender as Border).Opacity = 1;
        }

        /// <summary>
        /// The interactive column root_ mouse leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void InteractiveColumnRoot_MouseLeave(
            object sender,
            System.Windows.Input.MouseEventArgs e)
        {
            (sender as Border).Opacity = 0;
        }

        /// <summary>
        /// The interactive column root_ mouse move.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        protected void InteractiveColumnRoot_MouseMove(
            object sender,
            System.Windows.Input.MouseEventArgs e)
        {
            // Only a drag with the left button held changes the value; plain moves do nothing.
            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var sentObj = (Border)sender;
                // Works on SecondChart, not MainChart; its plot area is looked up from the
                // template on every move.
                var tempPArea = (Grid)this.SecondChart.Template.FindName("PlotArea", this.SecondChart);
                var yHit = e.GetPosition(tempPArea).Y;
                // Axis positions count up from the bottom, so the offset is the plot height minus
                // the mouse Y: in a 300-pixel plot area, a mouse at Y = 60 reads the value at 240
                // pixels, which becomes the column's DependentValue.
                var mRetval = (this.SecondChart.ActualAxes[1] as IRangeAxis).GetValueAtPosition(new UnitValue(tempPArea.ActualHeight - yHit, Unit.Pixels));
                (sentObj.TemplatedParent as ColumnDataPoint).DependentValue = mRetval;
            }
        }

        /// <summary>
        /// The scatter data point loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ScatterDataPointLoaded(
            object sender,
            RoutedEventArgs e)
        {
            var root = (Grid)sender;
            var dataPoint = (ScatterDataPoint)root.TemplatedParent;

            MeasureDataPoint parentDataPoint = dataPoint.DataContext as MeasureDataPoint;

            // Yellow is kept when no matching series or colour info is found.
            Brush defaultBrush = new SolidColorBrush(Color.FromRgb(255, 255, 0));
            defaultBrush.Freeze();

            // The point may sit in either chart; the descendant checks pick the chart and then the
            // series containing the point, and the first such series with a SeriesBindingInfo Tag
            // ends the search.
            Chart chart = root.IsDescendantOf(this.MainChart) ? this.MainChart : this.SecondChart;

            for (int i = 0; i < chart.Series.Count; i++)
            {

                if ((chart.Series[i] as FrameworkElement) != null && (dataPoint as Visual).IsDescendantOf(chart.Series[i] as FrameworkElement) && (chart.Series[i] as FrameworkElement).Tag is SeriesBindingInfo)
                {
                    var bindingInfo = ((chart.Series[i] as FrameworkElement).Tag as SeriesBindingInfo);
                    if (bindingInfo.SeriesColorInfo != null && parentDataPoint != null)
                    {
                        // The colour comes from the series's SeriesColorInfo for this data point
                        // and display type, so each point can get its own brush.
                        defaultBrush = Util.GetBrush(bindingInfo.SeriesColorInfo.GetBrush(parentDataPoint, bindingInfo.SeriesDisplayType));
                    }

                    break;
                }

            }

            // Only the first child, taken as an Ellipse, is filled.
            if (root.Children.Count > 0)
            {
                (root.Children[0] as Ellipse).Fill = defaultBrush;
            }

            // BitmapCache renders the point to a bitmap once and reuses it, cutting redraw cost
            // when many points are shown.
            root.CacheMode = new BitmapCache();
        }

        private void InteractiveScatterPointLoaded(
            object sender,
            RoutedEventArgs e)
        {
        }



        /// <summary>
        /// Captures the mouse so the point keeps receiving events when dragged off it, hides the
        /// cursor, and sets the interactive series' transitions to zero so a dragged point follows
        /// the mouse without animating.
        /// </summary>
        private void DataPoint_MouseDown(
            object sender,
            MouseButtonEventArgs e)
        {
            (sender as Grid).CaptureMouse();
            Mouse.SetCursor(Cursors.None);
            this.SetDurationForInteractive(0);
        }

        /// <summary>
        /// Only ScatterSeries in MainChart whose name prefix is Interactive are changed; other
        /// series keep their durations.
        /// </summary>
        private void SetDurationForInteractive(int ms)
        {
            var time = TimeSpan.FromMilliseconds(ms);
            foreach (var serie in this.MainChart.Series)
            {
                if (serie is ScatterSeries
                    && (serie as ScatterSeries).Name.Split('_')[0]
                    == "Interactive")
                {
                    (serie as ScatterSeries).TransitionDuration = time;
                }
            }
        }

        /// <summary>
        /// Hovered points are shown at 0.7 opacity and drop back to 0.3 on leave.
        /// </summary>
        private void DataPoint_MouseEnter(
            object sender,
            MouseEventArgs e)
        {
            (sender as Grid).Opacity = .7;
        }

        private void DataPoint_MouseLeave(
            object sender,
            MouseEventArgs e)
        {
            (sender as Grid).Opacity = .3;
        }

        /// <summary>
        /// Ends a drag: clears the moving flag, then releases capture, restores the arrow cursor
        /// and the normal transition time whether or not a point was moving.
        /// </summary>
        private void DataPoint_MouseUp(
            object sender,
            MouseButtonEventArgs e)
        {
            var sentObj = (Grid)sender;

            if (this.movingPoint)
            {
                this.movingPoint = false;
            }

            sentObj.ReleaseMouseCapture();
            Mouse.SetCursor(Cursors.Arrow);
            this.SetDurationForInteractive(StaticChartInfo.ChartDataTrasitionTimeMS);
        }



        /// <summary>
        /// Turns a mouse position over parent into values on MainChart's x and y axes; both parent
        /// and e are required and a null one throws.
        /// </summary>
        private void GetXYFromMouseEvent(
            MouseEventArgs e,
            Canvas parent,
            out IComparable yAxisHit,
            out IComparable xAxisHit)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("Parent can not be null");
            }

            if (e == null)
            {
                throw new ArgumentNullException("e can not be null");
            }

            // SetAxes adds the x axis first and the y axis second.
            var yHit = e.GetPosition(parent).Y;
            var yAxis = (IRangeAxis)this.MainChart.ActualAxes[1];
            yAxisHit = yAxis.GetValueAtPosition(new UnitValue(parent.ActualHeight - yHit, Unit.Pixels));

            // The x value uses the mouse X from the left edge as is, while y uses the height minus
            // the mouse Y, matching axes that count up from the bottom.
            var xHit = e.GetPosition(parent).X;
            var xAxis = (IRangeAxis)this.MainChart.ActualAxes[0];
            xAxisHit = xAxis.GetValueAtPosition(new UnitValue(xHit, Unit.Pixels));
        }

        private void UpdateDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new value that is a BaseLineChartWindow supplies its LineChartVM; any other value,
            // including null, sets ChartVM to null, which unhooks the old view model and leaves no
            // chart after the reset.
            var dc = e.NewValue as CalMAN_Workflow.BaseLineChartWindow;
            var oldValue = e.OldValue as CalMAN_Workflow.BaseLineChartWindow;

            if (dc != null)
            {
                this.ChartVM = dc.LineChartVM;
            }
            else
            {
                this.ChartVM = null;
            }
        }
    }

}
