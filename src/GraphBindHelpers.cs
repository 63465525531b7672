/*
 * Supplies brushes for chart series and a reference line for line charts. Four
 * ISeriesColorBindInfo implementations each answer GetBrush differently: a frozen solid brush from
 * a measured point's color, a frozen uniform color, one shared brush whose color follows a
 * context's LegendColor binding, or a gradient whose stop colors and offsets are bound to
 * properties of the point. TrendLine binds itself to a chart's dependent axis range, orientation
 * flag and foreground plot grid. On each change or grid resize it redraws, moves or removes one
 * tagged Polyline inside that grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.DataVisualization.Charting;
using System.Globalization;

using CalMAN_Workflow;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Bind a series color to a measured point's pattern color.
    /// </summary>
    public class SeriesColorByMeasuredPointColor : ISeriesColorBindInfo
    {
        /// <summary>
        /// Color used when the chart style is Fan or there is no reference point.
        /// </summary>
        System.Windows.Media.Color DefaultForLine;

        public SeriesColorByMeasuredPointColor(System.Windows.Media.Color defaultForLine)
        {
            DefaultForLine = defaultForLine;
        }

        public System.Windows.Media.Brush GetBrush(MeasureDataPoint refPoint, CalMAN_Workflow.ChartStyle chartStyle)
        {
            System.Windows.Media.Brush renderBrush;

            // A null refPoint also takes this branch, so PC_Color is only read from a real point.
            if (chartStyle == ChartStyle.Fan || refPoint == null)
            {
                renderBrush = new System.Windows.Media.SolidColorBrush(DefaultForLine);
            }
            else
            {
                renderBrush = new System.Windows.Media.SolidColorBrush(Util.GetWPF_Color(refPoint.PC_Color));
            }
            // A new frozen brush is made on every call; frozen brushes are immutable and can be
            // shared across threads.
            renderBrush.Freeze();
            return renderBrush;
        }

        public bool DimBrush { set; get; }
    }

    /// <summary>
    /// all series the same color
    /// </summary>
    public class UniformSeriesColor : ISeriesColorBindInfo
    {
        System.Windows.Media.Color UniformColor;

        public UniformSeriesColor(System.Windows.Media.Color uniformColor)
        {
            UniformColor = uniformColor;
        }

        public System.Windows.Media.Brush GetBrush(MeasureDataPoint refPoint, CalMAN_Workflow.ChartStyle chartStyle)
        {
            // The point and the chart style are ignored; each call still returns a new frozen
            // brush of the one color.
            System.Windows.Media.Brush renderBrush = new System.Windows.Media.SolidColorBrush(UniformColor);
            renderBrush.Freeze();
            return renderBrush;
        }

        public bool DimBrush { set; get; }
    }

    /// <summary>
    /// One brush is built once and returned to every caller regardless of point or style, so all
    /// series using this instance change color together when the context's LegendColor changes.
    /// </summary>
    public class LegendBoundColor : ISeriesColorBindInfo
    {
        SolidColorBrush boundBrush;

        public LegendBoundColor(IContextInfo context)
        {
            boundBrush = new SolidColorBrush();
            // The binding keeps the brush mutable, so it is not frozen like the other brushes.
            BindingOperations.SetBinding(boundBrush, System.Windows.Media.SolidColorBrush.ColorProperty, new Binding("LegendColor") { Source = context });
        }

        public System.Windows.Media.Brush GetBrush(MeasureDataPoint refPoint, CalMAN_Workflow.ChartStyle chartStyle)
        {
            return boundBrush;
        }

        public bool DimBrush { set; get; }
    }

    /// <summary>
    /// series color is updated by binding
    /// </summary>
    public class BindingDataPointColor : ISeriesColorBindInfo
    {
        /// <summary>
        /// Property paths on the reference point: the origin color, the distal color, and a numeric
        /// value that is compared with SplitValue to place the two middle stops.
        /// </summary>
        string OriginValuePath;
        string DistalValuePath;
        string SplitPath;
        double SplitValue;

        public BindingDataPointColor(string originValuePath, string distalValuePath, string splitPath, double splitValue)
        {
            OriginValuePath = originValuePath;
            DistalValuePath = distalValuePath;
            SplitPath = splitPath;
            SplitValue = splitValue;
        }

        /// <summary>
        /// Builds a gradient from the origin color at offset 0 to the distal color at offset 1.
        /// When SplitPath is set, two middle stops bound to the same colors are placed by
        /// Offset_Converter. If the split value is below SplitValue they sit at 0.05 and 0.6, so
        /// the distal color fills most of the brush; otherwise they sit at 0.4 and 0.95, so the
        /// origin color does. Example: SplitValue 50 and a bound value of 30 give stops at 0, 0.05,
        /// 0.6 and 1.
        /// </summary>
        public System.Windows.Media.Brush GetBrush(MeasureDataPoint refPoint, ChartStyle chartStyle)
        {
            LinearGradientBrush binder = new LinearGradientBrush();

            GradientStop stopOrigin = new GradientStop() { Offset = 0.0 };
            // Bindings on the stops leave the brush unfreezable, so it stays mutable and follows
            // later changes on refPoint.
            BindingOperations.SetBinding(stopOrigin, GradientStop.ColorProperty, new Binding(OriginValuePath) { Source = refPoint });
            binder.GradientStops.Add(stopOrigin);

            // Without a split path the brush is a plain two-stop gradient.
            if (SplitPath != null)
            {
                Offset_Converter converter = new Offset_Converter();

                GradientStop stopClipPt1 = new GradientStop();
                BindingOperations.SetBinding(stopClipPt1, GradientStop.OffsetProperty, new Binding(SplitPath) { Source = refPoint, Converter = converter, ConverterParameter = new double[] {SplitValue, 0.05, 0.4} });
                BindingOperations.SetBinding(stopClipPt1, GradientStop.ColorProperty, new Binding(OriginValuePath) { Source = refPoint });
                binder.GradientStops.Add(stopClipPt1);

                GradientStop stopClipPt2 = new GradientStop();
                BindingOperations.SetBinding(stopClipPt2, GradientStop.OffsetProperty, new Binding(SplitPath) { Source = refPoint, Converter = converter, ConverterParameter = new double[] {SplitValue, 0.6, 0.95} });
                BindingOperations.SetBinding(stopClipPt2, GradientStop.ColorProperty, new Binding(DistalValuePath) { Source = refPoint });
                binder.GradientStops.Add(stopClipPt2);
            }

            GradientStop stopDistal = new GradientStop() { Offset = 1.0 };
            BindingOperations.SetBinding(stopDistal, GradientStop.ColorProperty, new Binding(DistalValuePath) { Source = refPoint });
            binder.GradientStops.Add(stopDistal);

            // Vertical runs bottom to top and Horizontal runs left to right; any other non-Fan
            // style keeps the LinearGradientBrush default of top-left to bottom-right.
            if (chartStyle == ChartStyle.Vertical)
            {
                binder.StartPoint = new System.Windows.Point(0.0, 1.0);
                binder.EndPoint = new System.Windows.Point(0.0, 0.0);
            }
            else if (chartStyle == ChartStyle.Horizontal)
            {
                binder.StartPoint = new System.Windows.Point(0.0, 0.0);
                binder.EndPoint = new System.Windows.Point(1.0, 0.0);
            }
            else if (chartStyle == ChartStyle.Fan)
            {
                // Fan discards the gradient built above and returns a frozen light gray brush.
                SolidColorBrush renderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                renderBrush.Freeze();
                return renderBrush;
            }

            // Freeze throws on an object that cannot be frozen, so it is only attempted when
            // CanFreeze allows it.
            if (binder.CanFreeze)
            {
                binder.Freeze();
            }
            return binder;
        }

        public bool DimBrush { set; get; }

        [ValueConversion(typeof(double), typeof(double))]
        protected class Offset_Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double result = 0.5;

                try
                {
                    double val = (double)value;
                    double[] pars = (double[])parameter;

                    if (val < pars[0])
                    {
                        result = pars[1];
                    }
                    else
                    {
                        result = pars[2];
                    }
                }
                catch { }

                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "error";
            }
        }
    }

    /// <summary>
    /// Draw a trendLine in the chart
    /// </summary>
    public class TrendLine : FrameworkElement
    {
        /// <summary>
        /// While this is true, RedrawLine returns without drawing. It is set around construction
        /// and detaching so that several property changes in a row do not draw from a half-set
        /// state.
        /// </summary>
        bool IsInUpdate = false;

        /// <summary>
        /// A change to PlotArea moves the grid's SizeChanged handler before redrawing; the three
        /// axis and orientation properties only trigger a redraw.
        /// </summary>
        public static DependencyProperty PlotAreaProperty = DependencyProperty.Register("PlotArea", typeof(Grid), typeof(TrendLine), new PropertyMetadata(new PropertyChangedCallback(ChartChanged)));
        public static DependencyProperty AxisMinimumProperty = DependencyProperty.Register("AxisMinimum", typeof(double), typeof(TrendLine), new PropertyMetadata(new PropertyChangedCallback(TrendLineDepPropChanged)));
        public static DependencyProperty AxisMaximumProperty = DependencyProperty.Register("AxisMaximum", typeof(double), typeof(TrendLine), new PropertyMetadata(new PropertyChangedCallback(TrendLineDepPropChanged)));
        public static DependencyProperty IsHorizontalProperty = DependencyProperty.Register("IsHorizontal", typeof(bool), typeof(TrendLine), new PropertyMetadata(new PropertyChangedCallback(TrendLineDepPropChanged)));

        public TrendLine(LineChart lineChart, double lineValue, System.Windows.Media.Color lineColor)
        {
            // The bindings, value and color are all set while redrawing is blocked, so the
            // constructor itself draws nothing. The first line appears on a later property change
            // or plot resize.
            IsInUpdate = true;
            CurrentChartControl = lineChart;
            SetBindings(CurrentChartControl);

            LineValue = lineValue;
            LineColor = lineColor;
            IsInUpdate = false;
        }

        /// <summary>
        /// Fully transparent until a color is assigned.
        /// </summary>
        private System.Windows.Media.Color _LineColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        public System.Windows.Media.Color LineColor
        {
            get { return _LineColor; }
            set
            {
                _LineColor = value;
                // Every assignment redraws at once unless IsInUpdate is set.
                RedrawLine();
            }
        }

        double _LineValue;
        public double LineValue
        {
            get { return _LineValue; }
            set
            {
                _LineValue = value;
                RedrawLine();
            }
        }

        private LineChart CurrentChartControl;

        /// <summary>
        /// detach from plot area
        /// </summary>
        public void RemoveFromChart()
        {
            // Clearing PlotArea runs ChartChanged with the old grid, which removes this line from
            // it and unhooks the size handler. The block flag stops the redraw in that callback
            // from drawing again. IsHorizontal keeps its binding.
            IsInUpdate = true;
            this.ClearValue(PlotAreaProperty);
            this.ClearValue(AxisMinimumProperty);
            this.ClearValue(AxisMaximumProperty);
            CurrentChartControl = null;
            IsInUpdate = false;
        }

        protected void SetBindings(LineChart currentChart)
        {
            // Axis values come from the chart's dependent axis and the orientation comes from its
            // view model; the plot grid is the chart's foreground plot area.
            SetBinding(AxisMinimumProperty, new Binding("DependentAxis.ActualMinimum") { Source = currentChart });
            SetBinding(AxisMaximumProperty, new Binding("DependentAxis.ActualMaximum") { Source = currentChart });
            SetBinding(IsHorizontalProperty, new Binding("ChartVM.IsHorizontal") { Source = currentChart });
            SetBinding(PlotAreaProperty, new Binding("MainChartPlotAreaForeground") { Source = currentChart });
        }

        public Grid PlotArea
        {
            get
            {
                return (Grid)GetValue(PlotAreaProperty);
            }
            set
            {
                SetValue(PlotAreaProperty, value);
            }
        }

        public double AxisMinimum
        {
            get
            {
                return (double)GetValue(AxisMinimumProperty);
            }
            set
            {
                SetValue(AxisMinimumProperty, value);
            }

        }

        public double AxisMaximum
        {
            get
            {
                return (double)GetValue(AxisMaximumProperty);
            }
            set
            {
                SetValue(AxisMaximumProperty, value);
            }
        }

        public bool IsHorizontal
        {
            get
            {
                return (bool)GetValue(IsHorizontalProperty);
            }
            set
            {
                SetValue(IsHorizontalProperty, value);
            }
        }

        static private void TrendLineDepPropChanged(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            if (propertyOwner is TrendLine)
            {
                (propertyOwner as TrendLine).RedrawLine();
            }
        }

        static private void ChartChanged(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            if (propertyOwner is TrendLine)
            {
                (propertyOwner as TrendLine).RewireChart(e.OldValue as Grid, e.NewValue as Grid);
                (propertyOwner as TrendLine).RedrawLine();
            }
        }

        /// <summary>
        /// Moves the size subscription from the old grid to the new one and removes this line from
        /// the old grid, so a replaced grid keeps no stray line or handler.
        /// </summary>
        private void RewireChart(Grid oldPlot, Grid newPlot)
        {
            if (oldPlot != null)
            {
                RemoveCurrentLine(oldPlot);
                oldPlot.SizeChanged -= ChartSizeChanged;
            }

            if (newPlot != null)
            {
                newPlot.SizeChanged += ChartSizeChanged;
            }
        }

        private void newPlot_Loaded(object sender, RoutedEventArgs e)
        {
            RedrawLine();
        }

        private void newPlot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RedrawLine();
        }

        private void Plot_Initialized(object sender, EventArgs e)
        {
            RedrawLine();
        }

        private void ChartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawLine();
        }

        /// <summary>
        /// Maps LineValue linearly into the plot grid. Example: an axis from 0 to 200 with value 50
        /// gives 0.25. A horizontal layout on a 600-wide grid then puts a vertical line at x 150;
        /// otherwise a 400-high grid gets a horizontal line at y 300. Values outside the axis range
        /// remove the line instead.
        /// </summary>
        public void RedrawLine()
        {
            if (PlotArea != null && !IsInUpdate)
            {
                double axis_Interval = AxisMaximum - AxisMinimum;

                // Both bounds are inclusive, so a value exactly on the axis minimum or maximum is
                // still drawn, at the grid edge.
                if (AxisMinimum <= LineValue && LineValue <= AxisMaximum)
                {
                    Polyline LineControl = FindOrCreateLine(PlotArea);
                    double percentVal = (LineValue - AxisMinimum) / axis_Interval;

                    double p1x;
                    double p1y;
                    double p2x;
                    double p2y;
                    if (IsHorizontal)
                    {
                        double dropLocationX = (PlotArea.ActualWidth * percentVal);
                        p1x = dropLocationX;
                        p1y = 0;
                        p2x = dropLocationX;
                        p2y = PlotArea.ActualHeight;
                    }
                    else
                    {
                        // Grid y grows downward while the axis grows upward, hence the subtraction
                        // from the height.
                        double dropLocationY = PlotArea.ActualHeight - (PlotArea.ActualHeight * percentVal);
                        p1x = 0;
                        p1y = dropLocationY;
                        p2x = PlotArea.ActualWidth;
                        p2y = dropLocationY;
                    }

                    LineControl.Points = new PointCollection(new List<Point>() { new Point(p1x, p1y), new Point(p2x, p2y) });
                    // Fresh brushes are made and frozen on each redraw because the color may have
                    // changed since the last one.
                    LineControl.Fill = new SolidColorBrush(LineColor);
                    LineControl.Stroke = new SolidColorBrush(LineColor);
                    LineControl.Fill.Freeze();
                    LineControl.Stroke.Freeze();
                    LineControl.StrokeThickness = 1;
                }
                else
                {
                    RemoveCurrentLine(PlotArea);
                }
            }
        }

        /// <summary>
        /// The Tag marks the polyline owned by this TrendLine, which lets several trend lines share
        /// one grid. A new line is added only if none is tagged with this instance yet.
        /// </summary>
        private Polyline FindOrCreateLine(Grid plotArea)
        {
            Polyline LineControl = null;

            foreach (UIElement element in plotArea.Children)
            {
                if (element is Polyline && (element as Polyline).Tag == this)
                {
                    LineControl = element as Polyline;
                    break;
                }
            }
            if (LineControl == null)
            {
                LineControl = new Polyline();
                LineControl.Tag = this;
                PlotArea.Children.Add(LineControl);
            }

            return LineControl;
        }

        /// <summary>
        /// Removes only the polyline tagged with this instance and clears its Tag; does nothing if
        /// no such line is present.
        /// </summary>
        private void RemoveCurrentLine(Grid plotArea)
        {
            Polyline LineControl = null;

            foreach (UIElement element in plotArea.Children)
            {
                if (element is Polyline && (element as Polyline).Tag == this)
                {
                    LineControl = element as Polyline;
                    break;
                }
            }
            if (LineControl != null)
            {
                plotArea.Children.Remove(LineControl);
                LineControl.Tag = null;
            }
        }
    }
}
