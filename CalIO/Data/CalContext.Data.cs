using System.Linq;
using System.Collections.ObjectModel;

namespace Cal.CalIO
{
    public partial class CalContext : ICalDataSourceProvider
    {
        private readonly ObservableCollection<CalDataSet> dataSets = new ObservableCollection<CalDataSet>();
        private CalDataSet currentDataset;

        /// <summary>The data sets measured in this context, one per run type.</summary>
        public ObservableCollection<CalDataSet> DataSets
        {
            get { return dataSets; }
        }

        /// <summary>The data set last measured into (at first, that of RunType.NONE).</summary>
        public CalDataSet CurrentDataset
        {
            get { return currentDataset ?? GetDataSet(RunType.NONE); }
        }

        /// <summary>The data set of a run type; an empty one is added when first asked for.</summary>
        public CalDataSet GetDataSet(RunType runType)
        {
            CalDataSet set = dataSets.FirstOrDefault(d => d.RunType == runType);
            if (set == null)
            {
                set = new CalDataSet(runType);
                set.Measurements.CollectionChanged += (sender, e) => OnPropertyChanged("CurrentDataset");
                dataSets.Add(set);
            }
            return set;
        }

        /// <summary>Stores a measured point in the data set of its run, which becomes the current one.</summary>
        public void AddMeasurement(RunType runType, MeasureDataPoint point)
        {
            currentDataset = GetDataSet(runType);
            currentDataset.Measurements.Add(point);
        }

        /// <summary>The quantities a data field can show: those of the last point of the current data set.</summary>
        public string[] PropertyNames
        {
            get { return MeasureDataPoint.FieldNames; }
        }

        /// <summary>A quantity of the last point of the current data set, following new measurements; empty while there is none.</summary>
        public IFieldValue GetPropertyValue(string propertyName)
        {
            return new StringFieldValue(() =>
            {
                MeasureDataPoint last = CurrentDataset.Measurements.LastOrDefault();
                return last == null || !PropertyNames.Contains(propertyName) ? string.Empty : MeasureDataPoint.Format(last.GetField(propertyName));
            }, null, DataFieldTypes.NumericField, this);
        }
    }

    public partial interface IContextInfo : ICalDataSourceProvider
    {
        CalDataSet CurrentDataset { get; }
    }
}
