using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A measured data set as a data file keeps it.
    /// </summary>
    public class SavedDataSet
    {
        [XmlAttribute]
        public RunType RunType { get; set; }

        [XmlElement("Point")]
        public MeasureDataPoint[] Points { get; set; }
    }

    public partial class DataHistory
    {
        private SavedDataSet[] pendingData;

        /// <summary>
        /// The measured data sets, as data files (.cdfx) keep them; those read from a file go into
        /// calContext when it is made.
        /// </summary>
        [XmlArray("MeasuredData"), XmlArrayItem("DataSet")]
        public SavedDataSet[] MeasuredData
        {
            get
            {
                var context = (CalContext)GetValue(calContextProperty);
                return context == null ? pendingData : context.DataSets.Where(d => d.Measurements.Count > 0)
                    .Select(d => new SavedDataSet { RunType = d.RunType, Points = d.Measurements.ToArray() }).ToArray();
            }
            set { pendingData = value; }
        }

        private void RestoreData(CalContext context)
        {
            foreach (SavedDataSet set in pendingData ?? new SavedDataSet[0])
            {
                foreach (MeasureDataPoint point in set.Points ?? new MeasureDataPoint[0])
                {
                    context.AddMeasurement(set.RunType, point);
                }
            }
            pendingData = null;
        }
    }
}
