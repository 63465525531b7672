using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A chart window: it shows the data of the IO contexts it is bound to, by default that of
    /// the selected history of its layout, and follows them as they change.
    /// </summary>
    public abstract partial class ChartWindowBase : ChildWindow
    {
        private readonly ChildWindowBaseVM childContext;
        private readonly List<INotifyPropertyChanged> followed = new List<INotifyPropertyChanged>();
        private DataSourceProperty dataSourceProp = new DataSourceProperty();

        protected ChartWindowBase(ChildWindowTypes itemType) : base(itemType)
        {
            childContext = new ChildWindowBaseVM(this);
            childContext.PropertyChanged += (sender, e) => UpdateContexts();
            dataSourceProp.Locations.CollectionChanged += Locations_CollectionChanged;
        }

        /// <summary>
        /// The histories whose data the window shows; with none chosen, the window shows the data
        /// of the selected history of its layout.
        /// </summary>
        public DataSourceProperty DataSourceProp
        {
            get { return dataSourceProp; }
            set
            {
                dataSourceProp.Locations.CollectionChanged -= Locations_CollectionChanged;
                dataSourceProp = value ?? new DataSourceProperty();
                dataSourceProp.Locations.CollectionChanged += Locations_CollectionChanged;
                UpdateContexts();
            }
        }

        /// <summary>
        /// The contexts whose data the window shows.
        /// </summary>
        [XmlIgnore]
        public IContextInfo[] DataContexts { get; private set; } = new IContextInfo[0];

        /// <summary>
        /// The measurements of the current data set of the first context; empty without one.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<MeasureDataPoint> Measurements
        {
            get { return DataContexts.Length == 0 ? Enumerable.Empty<MeasureDataPoint>() : DataContexts[0].CurrentDataset.Measurements; }
        }

        /// <summary>
        /// Called when the contexts change.
        /// </summary>
        protected virtual void OnContextsChanged()
        {
        }

        /// <summary>
        /// Called when a context's current data set changes (a point was measured into it).
        /// </summary>
        protected virtual void OnDatasetChanged()
        {
        }

        /// <summary>
        /// Takes the contexts afresh and follows their current data sets.
        /// </summary>
        protected void UpdateContexts()
        {
            followed.ForEach(c => c.PropertyChanged -= Context_PropertyChanged);
            followed.Clear();
            DataContexts = SelectContexts().Where(c => c != null).ToArray();
            followed.AddRange(DataContexts.OfType<INotifyPropertyChanged>());
            followed.ForEach(c => c.PropertyChanged += Context_PropertyChanged);
            OnPropertyChanged("DataContexts");
            OnPropertyChanged("Measurements");
            OnContextsChanged();
            OnDatasetChanged();
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { DataSourceProp });
        }

        private IEnumerable<IContextInfo> SelectContexts()
        {
            var workflow = childContext.ParentWorkflow;
            return DataSourceProp.Locations.Count > 0 && workflow != null ? DataSourceProp.GetContexts(workflow) : new[] { childContext.ChildCalContext };
        }

        private void Locations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateContexts();
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentDataset")
            {
                OnPropertyChanged("Measurements");
                OnDatasetChanged();
            }
        }
    }

    /// <summary>
    /// A uniformity chart: a grid of cells measured one after the other across the screen, each
    /// compared with the centre cell.
    /// </summary>
    public partial class UniformityWindow : ChartWindowBase
    {
        private int totalRows;
        private int totalCols;

        public UniformityWindow() : this(ChildWindowTypes.UniformityWindow, 3, 3)
        {
        }

        protected UniformityWindow(ChildWindowTypes itemType, int rows, int cols) : base(itemType)
        {
            totalRows = rows;
            totalCols = cols;
            DataSet = new UniformityDataSet(rows, cols);
        }

        public int TotalRows
        {
            get { return totalRows; }
            set { SetGrid(value, totalCols); }
        }

        public int TotalCols
        {
            get { return totalCols; }
            set { SetGrid(totalRows, value); }
        }

        /// <summary>
        /// The cells, filled from the measurements of the window's data.
        /// </summary>
        [XmlIgnore]
        public UniformityDataSet DataSet { get; private set; }

        /// <summary>
        /// Makes a cell the current one, the cell the reads measure (Place).
        /// </summary>
        public void SetCollection(int col, int row)
        {
            DataSet.CurrentCol = col;
            DataSet.CurrentRow = row;
        }

        protected override void OnDatasetChanged()
        {
            DataSet.Load(Measurements.ToList());
        }

        /// <summary>
        /// Makes a read measure the current cell: its point takes the cell's index and is labelled
        /// with the cell, so it stays apart from the same level read in other cells.
        /// </summary>
        internal virtual void Place(PointRead read)
        {
            read.Point.PatternIndex = DataSet.CurrentRow * totalCols + DataSet.CurrentCol;
            read.Point.Label += string.Format(" ({0}, {1})", DataSet.CurrentRow + 1, DataSet.CurrentCol + 1);
        }

        private void SetGrid(int rows, int cols)
        {
            if (rows > 0 && cols > 0 && (rows != totalRows || cols != totalCols))
            {
                totalRows = rows;
                totalCols = cols;
                DataSet = new UniformityDataSet(rows, cols);
                OnDatasetChanged();
                OnPropertyChanged("DataSet");
            }
        }
    }

    /// <summary>
    /// An ANSI contrast chart: a 4 x 4 checkerboard of cells, the top-left one white.
    /// </summary>
    public partial class ANSIWindow : UniformityWindow
    {
        public ANSIWindow() : base(ChildWindowTypes.ANSIWindow, 4, 4)
        {
        }

        /// <summary>
        /// The read shows the checkerboard at its levels, inverted for a black cell.
        /// </summary>
        internal override void Place(PointRead read)
        {
            base.Place(read);
            SourcePattern level = read.Pattern;
            read.Pattern = new ANSI_Pattern { RedLevel = level.RedLevel, GreenLevel = level.GreenLevel, BlueLevel = level.BlueLevel, Is8Bit = level.Is8Bit, IsVideoLevel = level.IsVideoLevel, IsInverse = !DataSet.Collections[read.Point.PatternIndex].IsWhite };
        }
    }

    /// <summary>
    /// A 3-D CIE chart: the target and measured colours of the window's data in L*a*b*, inside
    /// the outline of a gamut, seen through an orbiting camera.
    /// </summary>
    public partial class CIE_3D_Window : ChartWindowBase, I3D_PropProvider
    {
        private CameraOrientation camera = new CameraOrientation();
        private Gamut_3D_OutlineProperty outlineProp = new Gamut_3D_OutlineProperty();

        public CIE_3D_Window() : base(ChildWindowTypes._1931_3D_Chart)
        {
        }

        public CameraOrientation Camera
        {
            get { return camera; }
            set { camera = value ?? new CameraOrientation(); }
        }

        /// <summary>
        /// The kind and fineness of the gamut outline.
        /// </summary>
        public Gamut_3D_OutlineProperty OutlineProp
        {
            get { return outlineProp; }
            set { outlineProp = value ?? new Gamut_3D_OutlineProperty(); }
        }

        /// <summary>
        /// The gamut outlined: the HD gamut with a D65 white.
        /// </summary>
        [XmlIgnore]
        public CalGamut Gamut { get; } = CalGamut.GetD65();

        [XmlIgnore]
        public PropertyInfo X_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("a"); }
        }

        [XmlIgnore]
        public PropertyInfo Y_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("b"); }
        }

        [XmlIgnore]
        public PropertyInfo Z_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("L"); }
        }

        [XmlIgnore]
        public PropertyInfo Target_X_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("Target_a"); }
        }

        [XmlIgnore]
        public PropertyInfo Target_Y_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("Target_b"); }
        }

        [XmlIgnore]
        public PropertyInfo Target_Z_Prop
        {
            get { return typeof(MeasureDataPoint).GetProperty("Target_L"); }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { OutlineProp });
        }
    }
}
