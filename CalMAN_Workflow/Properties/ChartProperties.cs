using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The X and Y axes of a chart.
    /// </summary>
    public partial class AxisProperty : PropertiesControlVM
    {
        private AxisInfo x = new AxisInfo();
        private AxisInfo y = new AxisInfo();

        public AxisInfo X
        {
            get { return x; }
            set { Set(ref x, value ?? new AxisInfo(), "X"); }
        }

        public AxisInfo Y
        {
            get { return y; }
            set { Set(ref y, value ?? new AxisInfo(), "Y"); }
        }
    }

    /// <summary>
    /// One chart axis: title, scale, range and tick interval (null: the chart picks them), and
    /// whether the axis and its grid lines are shown.
    /// </summary>
    public class AxisInfo : PropertiesControlVM
    {
        private string axisTitle;
        private AxisType axisType = AxisType.Linear;
        private double? min;
        private double? max;
        private double? tick;
        private bool showAxis = true;
        private bool showGridlines = true;

        public string AxisTitle
        {
            get { return axisTitle; }
            set { Set(ref axisTitle, value, "AxisTitle"); }
        }

        public AxisType AxisType
        {
            get { return axisType; }
            set { Set(ref axisType, value, "AxisType"); }
        }

        public double? Min
        {
            get { return min; }
            set { Set(ref min, value, "Min"); }
        }

        public double? Max
        {
            get { return max; }
            set { Set(ref max, value, "Max"); }
        }

        public double? Tick
        {
            get { return tick; }
            set { Set(ref tick, value, "Tick"); }
        }

        public bool ShowAxis
        {
            get { return showAxis; }
            set { Set(ref showAxis, value, "ShowAxis"); }
        }

        public bool ShowGridlines
        {
            get { return showGridlines; }
            set { Set(ref showGridlines, value, "ShowGridlines"); }
        }
    }

    /// <summary>
    /// The drawing style of a chart, among the styles its kind offers.
    /// </summary>
    public partial class ChartStyleProperty : PropertiesControlVM
    {
        private ChartStyle selectedStyle;
        private ChartStyle[] availableStyles = new ChartStyle[0];

        public ChartStyleProperty()
        {
        }

        /// <summary>
        /// Offers the given styles, the first selected.
        /// </summary>
        public ChartStyleProperty(params ChartStyle[] availableStyles)
        {
            AvailableStyles = availableStyles;
            if (availableStyles.Length > 0)
            {
                selectedStyle = availableStyles[0];
            }
        }

        public ChartStyle SelectedStyle
        {
            get { return selectedStyle; }
            set { Set(ref selectedStyle, value, "SelectedStyle"); }
        }

        public ChartStyle[] AvailableStyles
        {
            get { return availableStyles; }
            set { Set(ref availableStyles, value ?? new ChartStyle[0], "AvailableStyles"); }
        }
    }

    /// <summary>
    /// Whether a chart or grid is laid out horizontally or vertically.
    /// </summary>
    public partial class OrientationProperty : PropertiesControlVM
    {
        private Orientation selectedOrientation = Orientation.Vertical;

        public Orientation SelectedOrientation
        {
            get { return selectedOrientation; }
            set { Set(ref selectedOrientation, value, "SelectedOrientation"); }
        }
    }

    /// <summary>
    /// The variant a window shows (hardware kind, colour difference formula, scale...), among
    /// those its kind offers.
    /// </summary>
    public partial class SubTypeChartProperty : PropertiesControlVM
    {
        private ChartSubType selectedSubType;
        private ChartSubType[] availableSubTypes = new ChartSubType[0];

        public SubTypeChartProperty()
        {
        }

        /// <summary>
        /// Offers the given variants, the first selected.
        /// </summary>
        public SubTypeChartProperty(params ChartSubType[] availableSubTypes)
        {
            AvailableSubTypes = availableSubTypes;
            if (availableSubTypes.Length > 0)
            {
                selectedSubType = availableSubTypes[0];
            }
        }

        public ChartSubType SelectedSubType
        {
            get { return selectedSubType; }
            set { Set(ref selectedSubType, value, "SelectedSubType"); }
        }

        public ChartSubType[] AvailableSubTypes
        {
            get { return availableSubTypes; }
            set { Set(ref availableSubTypes, value ?? new ChartSubType[0], "AvailableSubTypes"); }
        }
    }

    /// <summary>
    /// The gamut outline of the 3-D colour space viewer (its kind and fineness), with the
    /// fields it shows.
    /// </summary>
    public partial class Gamut_3D_OutlineProperty : DataProviderProperty
    {
        private GamutOutlineTypes outlineType;
        private GamutOutlineComplexities outlineComplexity = GamutOutlineComplexities.Medium;

        public GamutOutlineTypes OutlineType
        {
            get { return outlineType; }
            set { Set(ref outlineType, value, "OutlineType"); }
        }

        public GamutOutlineComplexities OutlineComplexity
        {
            get { return outlineComplexity; }
            set { Set(ref outlineComplexity, value, "OutlineComplexity"); }
        }
    }
}
