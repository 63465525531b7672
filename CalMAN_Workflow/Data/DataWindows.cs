using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A child window showing the current data set of its layout's selected history, following
    /// the selection and new measurements.
    /// </summary>
    public abstract partial class DataChildWindow : ChildWindow
    {
        private readonly ChildWindowBaseVM childContext;
        private IContextInfo current;

        protected DataChildWindow(ChildWindowTypes itemType) : base(itemType)
        {
            childContext = new ChildWindowBaseVM(this);
            childContext.PropertyChanged += (sender, e) => UpdateContext();
        }

        /// <summary>The data the window shows; null while it is on no layout.</summary>
        [XmlIgnore]
        public IContextInfo ChildCalContext
        {
            get { return current; }
        }

        [XmlIgnore]
        public CalDataSet CurrentDataset
        {
            get { return current == null ? null : current.CurrentDataset; }
        }

        /// <summary>The context of the window's workflow and page.</summary>
        [XmlIgnore]
        public ChildWindowBaseVM ChildContext
        {
            get { return childContext; }
        }

        /// <summary>The data to show: that of the selected history of the window's layout.</summary>
        protected virtual IContextInfo SelectContext()
        {
            return childContext.ChildCalContext;
        }

        /// <summary>Works the shown values out again; windows add theirs.</summary>
        protected virtual void OnDataChanged()
        {
            OnPropertyChanged("CurrentDataset");
        }

        /// <summary>Takes the data to show afresh and follows its new measurements.</summary>
        protected void UpdateContext()
        {
            IContextInfo context = SelectContext();
            if (context != current)
            {
                var old = current as INotifyPropertyChanged;
                if (old != null)
                    old.PropertyChanged -= Data_PropertyChanged;
                current = context;
                var now = current as INotifyPropertyChanged;
                if (now != null)
                    now.PropertyChanged += Data_PropertyChanged;
                OnPropertyChanged("ChildCalContext");
            }
            OnDataChanged();
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentDataset")
                OnDataChanged();
        }
    }

    /// <summary>
    /// A measured point and how far it is from its target.
    /// </summary>
    public class ColorComparison
    {
        public ColorComparison(MeasureDataPoint point, DeltaEs dE, bool pass)
        {
            Point = point;
            dE_Target = dE;
            Pass = pass;
        }

        public MeasureDataPoint Point { get; private set; }
        public DeltaEs dE_Target { get; private set; }

        /// <summary>ΔE 2000 from the target.</summary>
        public double DeltaE
        {
            get { return dE_Target.dE2000; }
        }

        /// <summary>Whether the point is within the window's tolerance.</summary>
        public bool Pass { get; private set; }
    }

    /// <summary>
    /// Swatches of each measured colour beside its target, with their ΔE.
    /// </summary>
    public partial class ColorComparatorWindow : DataChildWindow
    {
        public ColorComparatorWindow() : base(ChildWindowTypes.ColorComparatorWindow)
        {
        }

        [XmlIgnore]
        public ColorComparison[] Comparisons { get; private set; } = new ColorComparison[0];

        protected override void OnDataChanged()
        {
            Comparisons = Compare(CurrentDataset, d => d.dE2000, double.MaxValue);
            OnPropertyChanged("Comparisons");
            base.OnDataChanged();
        }

        /// <summary>Each point of the data set against its target, passing when within tolerance.</summary>
        internal static ColorComparison[] Compare(CalDataSet data, System.Func<DeltaEs, double> formula, double tolerance)
        {
            return data == null ? new ColorComparison[0] : data.Measurements.Select(p =>
            {
                DeltaEs dE = data.DeltaE(p, new[] { p.Target_X, p.Target_Y, p.Target_Z });
                return new ColorComparison(p, dE, formula(dE) <= tolerance);
            }).ToArray();
        }
    }

    /// <summary>
    /// The colour check of a marine chart display (ECDIS): each measured colour must lie within
    /// Tolerance (ΔE*uv) of its target.
    /// </summary>
    public partial class ECDIS_CheckWindow : DataChildWindow
    {
        public ECDIS_CheckWindow() : base(ChildWindowTypes.ECDISWindow)
        {
            Tolerance = 10;
        }

        /// <summary>The largest ΔE*uv (CIE 1976 L*u*v*) that passes.</summary>
        public double Tolerance { get; set; }

        [XmlIgnore]
        public ColorComparison[] Results { get; private set; } = new ColorComparison[0];

        /// <summary>Whether there are results and every one passes.</summary>
        [XmlIgnore]
        public bool AllPass
        {
            get { return Results.Length > 0 && Results.All(r => r.Pass); }
        }

        protected override void OnDataChanged()
        {
            Results = ColorComparatorWindow.Compare(CurrentDataset, d => d.dE76_LUV, Tolerance);
            OnPropertyChanged("Results");
            OnPropertyChanged("AllPass");
            base.OnDataChanged();
        }
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// One cell of a ΔE cross check: the differences between two measured points.
    /// </summary>
    public class DeltaE_CrossCheckItem
    {
        public DeltaE_CrossCheckItem(DeltaEs dE)
        {
            this.dE = dE;
        }

        public DeltaEs dE { get; private set; }
    }

    /// <summary>
    /// The ΔE between every two points of the data set (row point against column point), in
    /// the formula SubTypeProps selects.
    /// </summary>
    public partial class DeltaE_CrossCheckWindow : DataChildWindow
    {
        private SubTypeChartProperty subTypeProps = NewSubTypes();

        public DeltaE_CrossCheckWindow() : base(ChildWindowTypes.dECrossCheckWindow)
        {
        }

        public SubTypeChartProperty SubTypeProps
        {
            get { return subTypeProps; }
            set { subTypeProps = value ?? NewSubTypes(); }
        }

        [XmlIgnore]
        public DeltaE_CrossCheckItem[,] ComparisionArray { get; private set; } = new DeltaE_CrossCheckItem[0, 0];

        protected override System.Collections.Generic.IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { subTypeProps });
        }

        protected override void OnDataChanged()
        {
            CalDataSet data = CurrentDataset;
            MeasureDataPoint[] points = data == null ? new MeasureDataPoint[0] : data.Measurements.ToArray();
            var cells = new DeltaE_CrossCheckItem[points.Length, points.Length];
            for (int r = 0; r < points.Length; r++)
            {
                for (int c = 0; c < points.Length; c++)
                    cells[r, c] = new DeltaE_CrossCheckItem(data.DeltaE(points[r], new[] { points[c].X, points[c].Y, points[c].Z }));
            }
            ComparisionArray = cells;
            OnPropertyChanged("ComparisionArray");
            base.OnDataChanged();
        }

        private static SubTypeChartProperty NewSubTypes()
        {
            return new SubTypeChartProperty(ChartSubType.dE_2000, ChartSubType.dE_94, ChartSubType.dE_94_L, ChartSubType.dE_76_LAB, ChartSubType.dE_76_LUV, ChartSubType.dE_ICTCP_240, ChartSubType.dE_ICTCP_720);
        }
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// The adjustment panel (RGB, CMS, display controls or cube LUT, as SubTypeProps picks) of
    /// the display of the window's IO context.
    /// </summary>
    public partial class DisplayDataGridWindow : DataChildWindow, I_DDC_Provider
    {
        private SubTypeChartProperty subTypeProps = NewSubTypes();
        private IContextInfo shown;

        public DisplayDataGridWindow() : base(ChildWindowTypes.DisplayDataGrid)
        {
        }

        public SubTypeChartProperty SubTypeProps
        {
            get { return subTypeProps; }
            set { subTypeProps = value ?? NewSubTypes(); }
        }

        [XmlIgnore]
        public DDC_VM DDC_VM { get; private set; }

        /// <summary>The display's general controls that are enabled: the list the DDC panel binds.</summary>
        [XmlIgnore]
        public DDC_FilteredList ControlsList { get; } = new DDC_FilteredList();

        protected override System.Collections.Generic.IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { subTypeProps });
        }

        protected override void OnDataChanged()
        {
            if (shown != ChildCalContext)
            {
                shown = ChildCalContext;
                var hardware = shown as IHardwareConsumer;
                DDC_VM vm = hardware == null ? null : new DDC_VM(hardware);
                if (vm != null)
                    vm.PropertyChanged += (sender, e) => { if (DDC_VM == vm) ControlsList.Display = vm.CurrentDisplay; };
                DDC_VM = vm;
                ControlsList.Display = vm == null ? null : vm.CurrentDisplay;
                OnPropertyChanged("DDC_VM");
            }
            base.OnDataChanged();
        }

        private static SubTypeChartProperty NewSubTypes()
        {
            return new SubTypeChartProperty(ChartSubType.RGB, ChartSubType.CMS, ChartSubType.DDC, ChartSubType.CubeLUT);
        }
    }
}
