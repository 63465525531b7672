using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Where the data an element shows comes from: data histories of the workflow chosen by
    /// the user, saved by their place in the workflow.
    /// </summary>
    public partial class DataSourceProperty : PropertiesControlVM
    {
        private readonly ObservableCollection<DataSourceLocation> locations = new ObservableCollection<DataSourceLocation>();

        public ObservableCollection<DataSourceLocation> Locations
        {
            get { return locations; }
        }

        /// <summary>
        /// The data of the chosen histories of workflow that still exist; a location naming no
        /// history stands for the selected history of its layout.
        /// </summary>
        public IContextInfo[] GetContexts(Workflow workflow)
        {
            var contexts = new List<IContextInfo>();
            foreach (DataSourceLocation location in locations)
            {
                LayoutCategory category = workflow.LayoutCategories.ElementAtOrDefault(location.Category);
                Layout layout = category == null ? null : category.Layouts.ElementAtOrDefault(location.Layout);
                if (layout == null)
                {
                    continue;
                }
                var history = (location.History < 0 ? layout.SelectedHistory : layout.History.ElementAtOrDefault(location.History)) as DataHistory;
                if (history != null)
                {
                    contexts.Add(history.calContext);
                }
            }
            return contexts.ToArray();
        }
    }

    /// <summary>
    /// A data history's place in a workflow: the indexes of its category, layout and history
    /// (-1: the layout's selected history).
    /// </summary>
    public class DataSourceLocation
    {
        [XmlAttribute]
        public int Category { get; set; }

        [XmlAttribute]
        public int Layout { get; set; }

        [XmlAttribute]
        public int History { get; set; }
    }

    /// <summary>
    /// The value a data field shows and its display format. A FormatStringID is a
    /// language-table key; setting one makes the format its text.
    /// </summary>
    public partial class DataProviderProperty : PropertiesControlVM
    {
        private string formatString;
        private string formatStringID;

        public string FormatString
        {
            get { return formatString; }
            set
            {
                if (Set(ref formatString, value, "FormatString"))
                {
                    OnPropertyChanged("DataFieldFormatString");
                }
            }
        }

        public string FormatStringID
        {
            get { return formatStringID; }
            set
            {
                if (Set(ref formatStringID, value, "FormatStringID") && !string.IsNullOrEmpty(value))
                {
                    FormatString = Localizer.LOC(value);
                }
            }
        }

        /// <summary>
        /// The format the value is shown with (e.g. "0.000" or "{0} cd/m²"); null shows it
        /// unformatted.
        /// </summary>
        public string DataFieldFormatString
        {
            get { return string.IsNullOrEmpty(formatString) ? null : formatString; }
        }
    }

    /// <summary>
    /// The rows of a data grid in the order shown, each with whether it is filtered out (a
    /// filtered row is not selected). Saved with the grid window; the grid applies order and
    /// filter to its table in ApplyFilterAndOrder.
    /// </summary>
    public partial class DataGridProperty : PropertiesControlVM
    {
        private readonly ObservableCollection<DataTableRowState> rows = new ObservableCollection<DataTableRowState>();

        public DataGridProperty()
        {
            rows.CollectionChanged += Rows_CollectionChanged;
        }

        public ObservableCollection<DataTableRowState> CurrentRowsAndPositions
        {
            get { return rows; }
        }

        /// <summary>
        /// Moves the row at position from to position to, the rows between moving up or down
        /// one; positions outside the list leave it as it is.
        /// </summary>
        public void ReOrder(int from, int to)
        {
            if (from >= 0 && to >= 0 && from < rows.Count && to < rows.Count)
            {
                rows.Move(from, to);
            }
        }

        /// <summary>
        /// Applies the current order and filter to the grid.
        /// </summary>
        public void SetFilterAndOrder()
        {
            ApplyFilterAndOrder();
        }

        partial void ApplyFilterAndOrder();

        private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DataTableRowState row in e.OldItems ?? new DataTableRowState[0])
            {
                row.PropertyChanged -= Row_PropertyChanged;
            }
            foreach (DataTableRowState row in e.NewItems ?? new DataTableRowState[0])
            {
                row.PropertyChanged += Row_PropertyChanged;
            }
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].RowIndex = i;
            }
        }

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Filtered")
            {
                ApplyFilterAndOrder();
            }
        }
    }

    /// <summary>
    /// A row of a data grid: its name, its position in the grid and whether it is filtered
    /// out.
    /// </summary>
    public class DataTableRowState : PropertiesControlVM
    {
        private int rowIndex;
        private bool filtered;

        [XmlAttribute]
        public string RowName { get; set; }

        [XmlIgnore]
        public int RowIndex
        {
            get { return rowIndex; }
            set { Set(ref rowIndex, value, "RowIndex"); }
        }

        [XmlAttribute]
        public bool Filtered
        {
            get { return filtered; }
            set
            {
                if (Set(ref filtered, value, "Filtered"))
                {
                    OnPropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        /// Whether the row is shown: the opposite of Filtered.
        /// </summary>
        [XmlIgnore]
        public bool Selected
        {
            get { return !filtered; }
            set { Filtered = !value; }
        }
    }
}
