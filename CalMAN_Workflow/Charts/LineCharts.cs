using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Names and timing the charts share.
    /// </summary>
    public static class StaticChartInfo
    {
        /// <summary>
        /// The names of a chart's series start with these, followed by '_' and a number.
        /// </summary>
        public const string TargetSeriesPrefix = "Target";
        public const string MeasuredSeriesPrefix = "Measured";

        /// <summary>
        /// How long a chart's points take to move to new values.
        /// </summary>
        public const int ChartDataTrasitionTimeMS = 250;
    }

    /// <summary>
    /// Gives the brush of a series' line (refPoint null) or of one of its points.
    /// </summary>
    public interface ISeriesColorInfo
    {
        IBrushInfo GetBrush(MeasureDataPoint refPoint, ChartStyle chartStyle);

        /// <summary>
        /// Whether the series is drawn dimmed (a target among measured values).
        /// </summary>
        bool DimBrush { get; }
    }

    /// <summary>
    /// A series whose points take their own colour (that of the target or of the measured
    /// value); its line, and a fan chart, take the series colour.
    /// </summary>
    public class PointSeriesColor : ISeriesColorInfo
    {
        private readonly Color seriesColor;
        private readonly bool target;

        public PointSeriesColor(Color seriesColor, bool target)
        {
            this.seriesColor = seriesColor;
            this.target = target;
        }

        public bool DimBrush
        {
            get { return target; }
        }

        public IBrushInfo GetBrush(MeasureDataPoint refPoint, ChartStyle chartStyle)
        {
            return new SolidBrushInfo(refPoint == null || chartStyle == ChartStyle.Fan ? seriesColor : target ? refPoint.Target_PC_Color : refPoint.PC_Color);
        }
    }

    public partial class SeriesBindingInfo
    {
        public string IndependentPath { get; set; }
        public string DependentPath { get; set; }
        public ChartStyle SeriesDisplayType { get; set; }
        public ISeriesColorInfo SeriesColorInfo { get; set; }
        public bool Dashed { get; set; }
        public TimeSpan TransitionDuration { get; set; } = TimeSpan.FromMilliseconds(StaticChartInfo.ChartDataTrasitionTimeMS);
    }

    /// <summary>
    /// A line across a chart at a value of its dependent axis.
    /// </summary>
    public class TrendLineInfo
    {
        public double TrendValue { get; set; }

        /// <summary>
        /// The colour as 0xAARRGGBB, the form it is saved in.
        /// </summary>
        public int TrendArgb { get; set; }

        [XmlIgnore]
        public Color TrendColor
        {
            get { return Color.FromArgb(TrendArgb); }
        }
    }

    /// <summary>
    /// What a line, bar or scatter chart shows: the target and measured series of its data,
    /// their axes, layout and trend lines.
    /// </summary>
    public interface IBarLineColumnVM
    {
        /// <summary>
        /// Asks the chart to drop its series and axes and build them again.
        /// </summary>
        event EventHandler ClearAllOldSeriesRequest;

        BaseLineChartWindow LineChartWindow { get; }
        bool IsHorizontal { get; }
        AxisType XAxisType { get; }
        AxisType YAxisType { get; }
        List<TrendLineInfo> TrendLines { get; }
        List<SeriesBindingInfo> TargetBindings { get; }
        List<SeriesBindingInfo> MeasuredBindings { get; }
    }

    /// <summary>
    /// The series of a line, bar or scatter chart window: for each of its data contexts, the
    /// targets and the measured values of the current data set, the one field plotted against
    /// the other. A target plots the target of a colour field.
    /// </summary>
    public class LineChartVM : SimpleDependencyObject, IBarLineColumnVM
    {
        internal LineChartVM(BaseLineChartWindow window)
        {
            LineChartWindow = window;
            window.ChartStyleProp.PropertyChanged += (sender, e) => Update();
            window.OrientationProp.PropertyChanged += (sender, e) =>
            {
                OnPropertyChanged("IsHorizontal");
                ClearAllOldSeriesRequest?.Invoke(this, EventArgs.Empty);
            };
            window.AxisProp.X.PropertyChanged += (sender, e) => OnPropertyChanged("XAxisType");
            window.AxisProp.Y.PropertyChanged += (sender, e) => OnPropertyChanged("YAxisType");
            Update();
        }

        public event EventHandler ClearAllOldSeriesRequest;

        public BaseLineChartWindow LineChartWindow { get; }

        public bool IsHorizontal
        {
            get { return LineChartWindow.OrientationProp.SelectedOrientation == Orientation.Horizontal; }
        }

        public AxisType XAxisType
        {
            get { return LineChartWindow.AxisProp.X.AxisType; }
        }

        public AxisType YAxisType
        {
            get { return LineChartWindow.AxisProp.Y.AxisType; }
        }

        public List<TrendLineInfo> TrendLines
        {
            get { return LineChartWindow.TrendLines; }
        }

        public List<SeriesBindingInfo> TargetBindings { get; private set; }

        public List<SeriesBindingInfo> MeasuredBindings { get; private set; }

        /// <summary>
        /// Builds the series afresh from the window's contexts and style.
        /// </summary>
        internal void Update()
        {
            TargetBindings = Series(true);
            MeasuredBindings = Series(false);
            OnPropertyChanged("TargetBindings");
            OnPropertyChanged("MeasuredBindings");
        }

        private List<SeriesBindingInfo> Series(bool target)
        {
            BaseLineChartWindow window = LineChartWindow;
            return window.DataContexts.Select(context => new SeriesBindingInfo
            {
                DataBinding = new DataBindingInfo(context, "CurrentDataset.Measurements"),
                IndependentPath = target ? TargetField(window.IndependentField) : window.IndependentField,
                DependentPath = target ? TargetField(window.DependentField) : window.DependentField,
                SeriesDisplayType = window.ChartStyleProp.SelectedStyle,
                SeriesColorInfo = new PointSeriesColor(target ? Color.Gray : Color.Gold, target),
                Dashed = target
            }).ToList();
        }

        /// <summary>
        /// The target of a colour field (Target_Y for Y); any other field is its own target.
        /// </summary>
        private static string TargetField(string field)
        {
            return MeasureDataPoint.FieldNames.Contains("Target_" + field) ? "Target_" + field : field;
        }
    }

    /// <summary>
    /// A chart window drawn by the line chart: one field of its data's points plotted against
    /// another in the chosen style, with axes and orientation from its properties.
    /// </summary>
    public abstract partial class BaseLineChartWindow : ChartWindowBase
    {
        private LineChartVM lineChartVM;

        protected BaseLineChartWindow(ChildWindowTypes itemType, string independentField, string dependentField, AxisType xAxisType, params ChartStyle[] styles) : base(itemType)
        {
            IndependentField = independentField;
            DependentField = dependentField;
            AxisProp.X.AxisType = xAxisType;
            AxisProp.X.AxisTitle = independentField;
            AxisProp.Y.AxisTitle = dependentField;
            ChartStyleProp = new ChartStyleProperty(styles);
        }

        public AxisProperty AxisProp { get; set; } = new AxisProperty();

        public ChartStyleProperty ChartStyleProp { get; set; }

        public OrientationProperty OrientationProp { get; set; } = new OrientationProperty();

        /// <summary>
        /// The point property along the X axis (a field of MeasureDataPoint.FieldNames, or
        /// PatternIndex).
        /// </summary>
        public string IndependentField { get; set; }

        /// <summary>
        /// The point property along the Y axis.
        /// </summary>
        public string DependentField { get; set; }

        public List<TrendLineInfo> TrendLines { get; set; } = new List<TrendLineInfo>();

        [XmlIgnore]
        public string ChartTitle
        {
            get { return TitleProp.Title; }
        }

        /// <summary>
        /// The chart's series, made when the chart first asks for them.
        /// </summary>
        [XmlIgnore]
        public IBarLineColumnVM LineChartVM
        {
            get
            {
                if (lineChartVM == null)
                {
                    lineChartVM = new LineChartVM(this);
                    TitleProp.PropertyChanged += (sender, e) => OnPropertyChanged("ChartTitle");
                }
                return lineChartVM;
            }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { ChartStyleProp, OrientationProp, AxisProp });
        }

        protected override void OnContextsChanged()
        {
            lineChartVM?.Update();
        }
    }

    /// <summary>
    /// A line chart of the luminance of each point.
    /// </summary>
    public partial class LineChartWindow : BaseLineChartWindow
    {
        public LineChartWindow() : base(ChildWindowTypes.LineChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.Line, ChartStyle.PointPlot)
        {
        }
    }

    /// <summary>
    /// A bar chart of the luminance of each point, each bar in its point's colour.
    /// </summary>
    public partial class BarChartWindow : BaseLineChartWindow
    {
        public BarChartWindow() : base(ChildWindowTypes.BarChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.Column, ChartStyle.BarPlot)
        {
        }
    }

    /// <summary>
    /// A scatter chart of the points' chromaticity, y against x.
    /// </summary>
    public partial class ScatterChartWindow : BaseLineChartWindow
    {
        public ScatterChartWindow() : this(ChildWindowTypes.ScatterChart)
        {
        }

        protected ScatterChartWindow(ChildWindowTypes itemType) : base(itemType, "x", "y", AxisType.Linear, ChartStyle.PointPlot, ChartStyle.Line)
        {
        }
    }

    /// <summary>
    /// A correlation chart: each point's measured luminance against its target, over the line
    /// the targets make against themselves.
    /// </summary>
    public partial class CorrelationChartWindow : BaseLineChartWindow
    {
        public CorrelationChartWindow() : base(ChildWindowTypes.CorrelationChart, "Target_Y", "Y", AxisType.Linear, ChartStyle.PointPlot, ChartStyle.Line)
        {
        }
    }

    /// <summary>
    /// An XY chart: each point's tristimulus Y against its X.
    /// </summary>
    public partial class XY_ChartWindow : BaseLineChartWindow
    {
        public XY_ChartWindow() : base(ChildWindowTypes.XY_Chart, "X", "Y", AxisType.Linear, ChartStyle.PointPlot, ChartStyle.Line)
        {
        }
    }

    /// <summary>
    /// The line-chart kinds that plot each point's luminance by its index: radar, colour
    /// sweep, box plot, histogram and stacked bars, in the styles their kind offers.
    /// </summary>
    public partial class RadarChartWindow : BaseLineChartWindow
    {
        public RadarChartWindow() : base(ChildWindowTypes.RadarChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.Line)
        {
        }
    }

    public partial class ColorSweepChartWindow : BaseLineChartWindow
    {
        public ColorSweepChartWindow() : base(ChildWindowTypes.ColorSweepChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.Line, ChartStyle.PointPlot)
        {
        }
    }

    public partial class BoxPlotWindow : BaseLineChartWindow
    {
        public BoxPlotWindow() : base(ChildWindowTypes.BoxPlot, "PatternIndex", "Y", AxisType.Category, ChartStyle.PointPlot, ChartStyle.Column)
        {
        }
    }

    public partial class HistogramChartWindow : BaseLineChartWindow
    {
        public HistogramChartWindow() : base(ChildWindowTypes.HistogramChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.Column, ChartStyle.BarPlot)
        {
        }
    }

    public partial class StackedBarChartWindow : BaseLineChartWindow
    {
        public StackedBarChartWindow() : base(ChildWindowTypes.StackedBarChart, "PatternIndex", "Y", AxisType.Category, ChartStyle.BarPlot, ChartStyle.Column)
        {
        }
    }

    /// <summary>
    /// A CIE 1931 xy chart: the points' chromaticity over the diagram's range.
    /// </summary>
    public partial class CIE_ChartWindow : ScatterChartWindow
    {
        public CIE_ChartWindow() : base(ChildWindowTypes._1931_Chart)
        {
            AxisProp.X.Min = 0;
            AxisProp.X.Max = 0.8;
            AxisProp.Y.Min = 0;
            AxisProp.Y.Max = 0.9;
        }
    }

    /// <summary>
    /// A spectrum chart: power against wavelength.
    /// </summary>
    public partial class SpectrumWindow : ChartWindowBase
    {
        private SpectrumVM chartVM;

        public SpectrumWindow() : base(ChildWindowTypes.SpectrumChart)
        {
            AxisProp.X.AxisTitle = "nm";
        }

        public AxisProperty AxisProp { get; set; } = new AxisProperty();

        [XmlIgnore]
        public SpectrumVM CurrentChartVM
        {
            get { return chartVM ?? (chartVM = new SpectrumVM(this)); }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { AxisProp });
        }

        protected override void OnDatasetChanged()
        {
            chartVM?.Update();
        }
    }

    /// <summary>
    /// The series of a spectrum chart. The target is the spectral power distribution of the
    /// reference white (D65, relative); the measured series is the spectrum of the current point
    /// of the window's data (the last one measured), empty when it carries none.
    /// </summary>
    public class SpectrumVM : SimpleDependencyObject
    {
        internal SpectrumVM(SpectrumWindow window)
        {
            WindowData = window;
            TargetBindings = new List<SeriesBindingInfo>
            {
                new SeriesBindingInfo { DataBinding = new DataBindingInfo(SpectralPoint.Of(Illuminants.GetIlluminant(IlluminatTypes.D65)), string.Empty), IndependentPath = "Wavelength", DependentPath = "Power", SeriesDisplayType = ChartStyle.Filled, SeriesColorInfo = new PointSeriesColor(Color.Gray, true) }
            };
            MeasuredBindings = new List<SeriesBindingInfo>
            {
                new SeriesBindingInfo { DataBinding = new DataBindingInfo(this, "MeasuredSpectrum"), IndependentPath = "Wavelength", DependentPath = "Power", SeriesDisplayType = ChartStyle.Spectrum, SeriesColorInfo = new PointSeriesColor(Color.Gold, false) }
            };
            Update();
        }

        public SpectrumWindow WindowData { get; }

        public List<SeriesBindingInfo> TargetBindings { get; }

        public List<SeriesBindingInfo> MeasuredBindings { get; }

        /// <summary>
        /// The spectrum of the current point, which the measured series is bound to.
        /// </summary>
        public List<SpectralPoint> MeasuredSpectrum { get; private set; }

        internal void Update()
        {
            MeasureDataPoint point = WindowData.Measurements.LastOrDefault();
            MeasuredSpectrum = SpectralPoint.Of(point == null ? null : point.Spectrum);
            OnPropertyChanged("MeasuredSpectrum");
        }
    }

    /// <summary>
    /// The power of a spectrum at one wavelength (nm).
    /// </summary>
    public class SpectralPoint
    {
        public double Wavelength { get; set; }
        public double Power { get; set; }

        /// <summary>
        /// The points of a spectrum of 380 to 780 nm in 5 nm steps; none for null.
        /// </summary>
        public static List<SpectralPoint> Of(double[] spectrum)
        {
            return (spectrum ?? new double[0]).Select((power, i) => new SpectralPoint { Wavelength = 380 + 5 * i, Power = power }).ToList();
        }
    }
}
