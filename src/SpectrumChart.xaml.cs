/*
 * Draws target and measured data as line or filled-area series on one chart. The constructor binds
 * the base chart's target and measured series data to lists on ChartVM, and a data-context change
 * to a SpectrumWindow supplies that view model and the axis titles. Each reset override calls
 * SetSeries, which removes the series whose name carries the matching prefix and rebuilds one
 * series per usable binding through GetSeries. Each built series keeps its SeriesBindingInfo in
 * Tag, which Polyline_Loaded reads later to pick the line's stroke color.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Data;
using System.Windows.Media.Animation;
using CalMAN_Workflow;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization.Charting.Compatible;
using System.Windows.Shapes;
using System.Windows.Media;
using Cal.CalIO;
using System.Xml.Serialization;
using LineSeries = System.Windows.Controls.DataVisualization.Charting.LineSeries;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SpectrumChart.xaml
    /// </summary>
    public partial class SpectrumChart : BaseChart
    {
        private SpectrumVM _ChartVM;

        public SpectrumVM ChartVM
        {
            get { return _ChartVM; }
            // Change notification is raised only when a different instance is assigned, so the
            // constructor's "ChartVM.TargetBindings" and "ChartVM.MeasuredBindings" bindings
            // re-evaluate only on a real swap.
            set
            {
                if (_ChartVM != value)
                {
                    _ChartVM = value;
                    OnPropertyChanged("ChartVM");
                }
            }
        }

        public SpectrumChart()
            : base()
        {
            InitializeComponent();
            // Source = this makes the path resolve against the control itself rather than its
            // DataContext, which is expected to be a SpectrumWindow.
            Binding binding = new Binding("ChartVM.TargetBindings") { Source = this };
            this.SetBinding(BaseChart.TargetSeriesDataProperty, binding);
            binding = new Binding("ChartVM.MeasuredBindings") { Source = this };
            this.SetBinding(BaseChart.MeasuredSeriesDataProperty, binding);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SpectrumChart_DataContextChanged);
        }

        void SpectrumChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any data context that is not a SpectrumWindow is ignored, leaving ChartVM and the
            // axis titles as they were.
            SpectrumWindow window = e.NewValue as SpectrumWindow;
            if(window != null)
            {
                ChartVM = window.CurrentChartVM as SpectrumVM;
                // These title bindings use the ChartVM instance present at this moment as their
                // source, so the titles follow that instance even if ChartVM is replaced
                // elsewhere.
                this.AxisY.SetBinding(DisplayAxis.TitleProperty, new Binding("WindowData.AxisProp.Y.AxisTitle") { Source = this.ChartVM });
                this.AxisX.SetBinding(DisplayAxis.TitleProperty, new Binding("WindowData.AxisProp.X.AxisTitle") { Source = this.ChartVM });
            }
        }

        protected override void ResetTargetSeriesData()
        {
            // Target series are drawn against AxisY_CMF, while measured series use AxisY; both
            // sets are built non-interactive.
            SetSeries(StaticChartInfo.TargetSeriesPrefix, this.MainChart, this.TargetSeriesData,false, this.AxisY_CMF);
        }

        protected override void ResetMeasuredSeriesData()
        {
            SetSeries(StaticChartInfo.MeasuredSeriesPrefix, this.MainChart, this.MeasuredSeriesData,false, this.AxisY);
        }

        protected void SetSeries(string prefix, Chart chart, List<SeriesBindingInfo> newBindings, bool isInteractive, LinearAxis axisForData)
        {
            ISeries series;
            List<ISeries> seriesToRemove = new List<ISeries>();
            // A series belongs to this prefix when its name, up to the first underscore, equals
            // it; a name built as prefix + "_3" splits back to prefix. Matches are collected first
            // because removing from Series while enumerating it would throw.
            foreach (ISeries s in chart.Series)
            {
                if (s is System.Windows.FrameworkElement && (s as System.Windows.FrameworkElement).Name.Split('_')[0] == prefix)
                {
                    seriesToRemove.Add(s);
                }
            }
            foreach (ISeries s in seriesToRemove)
            {
                // Series are unbound before removal from the chart.
                UnBindSeries(s);
                chart.Series.Remove(s);
            }

            // index counts only series actually added, so names stay consecutive, for example
            // prefix_0 then prefix_1, even when an entry with a null binding is skipped between
            // them.
            int index = 0;
            foreach (SeriesBindingInfo seriesInfo in newBindings)
            {
                if (seriesInfo.GetBinding() != null)
                {
                    series = GetSeries(seriesInfo, this.MainChart, isInteractive, axisForData);
                    if (series is System.Windows.FrameworkElement)
                    {
                        (series as System.Windows.FrameworkElement).Name = prefix + "_" + index.ToString();
                        (series as System.Windows.FrameworkElement).Tag = seriesInfo;
                        index++;
                        chart.Series.Add(series);
                    }
                }
            }
        }

        protected ISeries GetSeries(SeriesBindingInfo seriesInfo, Chart chart, bool IsInteractive, LinearAxis axisForData)
        {
            ISeries series = null;

            // Display types other than Spectrum and Filled leave series null; SetSeries then adds
            // nothing, since null is not a FrameworkElement.
            switch (seriesInfo.SeriesDisplayType)
            {
                case ChartStyle.Spectrum:
                    {
                        series = new LineSeries();
                        (series as LineSeries).Style = (Style)this.Resources["NormalLineSeriesStyle"];
                        (series as DataPointSeries).DataPointStyle = (Style)this.Resources["NormalLineDataPoint"];
                        (series as LineSeries).IndependentAxis = this.AxisX;
                        (series as LineSeries).DependentRangeAxis = axisForData;
                    }
                    break;
                case ChartStyle.Filled:
                    {
                        series = new AreaSeries();
                        (series as AreaSeries).Style = (Style)this.Resources["AreaSeriesPerfStyle1"];
                        (series as AreaSeries).DataPointStyle = (Style)this.Resources["AreaPointStyle"];
                        (series as AreaSeries).PathStyle = (Style)this.Resources["AreaSeriesPolygonPerfStyle"];
                        (series as AreaSeries).IndependentAxis = this.AxisX;
                        (series as AreaSeries).DependentRangeAxis = axisForData;
                    }
                    break;
            }

            // Both type checks run independently, so a series that is a DefinitionSeries and also
            // a DataPointSeries is configured by each block.
            if (series != null)
            {
                if (series is DefinitionSeries)
                {
                    (series as DefinitionSeries).SeriesDefinitions[0].TransitionDuration = seriesInfo.TransitionDuration;
                    (series as DefinitionSeries).SeriesDefinitions[0].SetBinding(SeriesDefinition.ItemsSourceProperty, seriesInfo.GetBinding());
                    (series as DefinitionSeries).SeriesDefinitions[0].DependentValuePath = seriesInfo.DependentPath;
                    (series as DefinitionSeries).SeriesDefinitions[0].IndependentValuePath = seriesInfo.IndependentPath;
                }
                // LineSeries and AreaSeries both derive from DataPointSeries, so this block sets
                // their items source, value paths and transition duration.
                if (series is DataPointSeries)
                {
                    (series as DataPointSeries).TransitionDuration = seriesInfo.TransitionDuration;
                    (series as DataPointSeries).SetBinding(DataPointSeries.ItemsSourceProperty, seriesInfo.GetBinding());
                    (series as DataPointSeries).DependentValuePath = seriesInfo.DependentPath;
                    (series as DataPointSeries).IndependentValuePath = seriesInfo.IndependentPath;
                }
            }

            return series;
        }

        protected void Polyline_Loaded(object sender, RoutedEventArgs e)
        {
            // Walks the chart's series to find the one that contains this polyline and takes its
            // color from that series' SeriesColorInfo.
            bool hasBehaviorSeries = false;
            Polyline polyline = (Polyline)sender;
            Brush brush = new SolidColorBrush(Colors.LightGray);
            for (int i = 0; i < this.MainChart.Series.Count; i++)
            {
                System.Windows.FrameworkElement f = this.MainChart.Series[i] as System.Windows.FrameworkElement;
                if (f != null && polyline.IsDescendantOf(f) && f.Tag is SeriesBindingInfo)
                {
                    SeriesBindingInfo behaviorInfo = f.Tag as SeriesBindingInfo;
                    // A matching series without color info stops the search with hasBehaviorSeries
                    // still false, so the gray fallback below applies.
                    if (behaviorInfo.SeriesColorInfo == null) break;
                    brush = Util.GetBrush(behaviorInfo.SeriesColorInfo.GetBrush(null, ChartStyle.Spectrum));
                    hasBehaviorSeries = true;
                    break;
                }
            }
            // Polylines outside any tagged series, or in one without color info, end up with a
            // gray stroke.
            if (!hasBehaviorSeries)
            {
                brush = new SolidColorBrush(Colors.Gray);
            }

            // Freezing makes the brush immutable, so WPF can skip change tracking for it.
            brush.Freeze();
            polyline.Stroke = brush;
        }
    }
}
