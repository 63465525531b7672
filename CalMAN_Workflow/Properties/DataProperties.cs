using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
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
        /// Lets the user pick one data history of the current workflow.
        /// </summary>
        public void PromptNewContext()
        {
            Prompt(DataSourceMode.LinkBack, false);
        }

        /// <summary>
        /// Lets the user pick several data histories of the current workflow.
        /// </summary>
        public void PromptMultiNewContext()
        {
            Prompt(DataSourceMode.MultiSource, false);
        }

        /// <summary>
        /// Lets the user pick a layout (through one of its histories): the data shown is that of
        /// the layout's selected history.
        /// </summary>
        public void PromptNewLayout()
        {
            Prompt(DataSourceMode.LinkBack, true);
        }

        /// <summary>
        /// Opens the source selector at the current choice; on OK the picked histories replace
        /// it.
        /// </summary>
        private void Prompt(DataSourceMode mode, bool wholeLayout)
        {
            CalAppContext context = CheckBoxProperty.WorkflowContext;
            Workflow workflow = context == null ? null : context.CurrentWorkflow;
            if (workflow == null)
            {
                return;
            }
            ISourceSelector selector = UI_Provider.Provider.NewSourceSelector(workflow, GetContexts(workflow), mode);
            if (selector.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            IEnumerable<IContextInfo> picked = mode == DataSourceMode.MultiSource
                ? selector.SelectedContexts.Select(c => (IContextInfo)c.Context)
                : selector.SelectedHistory == null ? Enumerable.Empty<IContextInfo>() : new IContextInfo[] { selector.SelectedHistory.calContext };
            locations.Clear();
            foreach (IContextInfo info in picked)
            {
                WorkflowContextIndex index;
                if (workflow.TryFindIndex(info, out index))
                {
                    locations.Add(new DataSourceLocation { Category = index.Index1, Layout = index.Index2, History = wholeLayout ? -1 : index.Index3 });
                }
            }
            OnPropertyChanged("SourceText");
        }

        /// <summary>
        /// Where the chosen data comes from, as category/layout/history titles of the current
        /// workflow.
        /// </summary>
        [XmlIgnore]
        public string SourceText
        {
            get
            {
                CalAppContext context = CheckBoxProperty.WorkflowContext;
                Workflow workflow = context == null ? null : context.CurrentWorkflow;
                if (workflow == null)
                {
                    return string.Empty;
                }
                return string.Join("; ", GetContexts(workflow).Select(c =>
                {
                    WorkflowContextIndex index;
                    workflow.TryFindIndex(c, out index);
                    return index.ToString();
                }));
            }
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
    /// The value a data field shows, picked as a source and one of the values it gives, and
    /// its display format. The holder sets PropSource; the field then offers the data of its
    /// window, the workflow's user fields and the shared sources. A FormatStringID is a
    /// language-table key; setting one makes the format its text.
    /// </summary>
    public partial class DataProviderProperty : PropertiesControlVM
    {
        private static readonly Dictionary<string, ICalDataSourceProvider> sharedProviders = new Dictionary<string, ICalDataSourceProvider>();
        private readonly ObservableCollection<DataProviderSource> providers = new ObservableCollection<DataProviderSource>();
        private IDataProviderPropSource propSource;
        private DataProviderSource myDataSource;
        private string formatString;
        private string formatStringID;

        /// <summary>
        /// Sources every field offers besides its own, by name (e.g. the date and time the UI
        /// registers at start).
        /// </summary>
        public static Dictionary<string, ICalDataSourceProvider> SharedProviders
        {
            get { return sharedProviders; }
        }

        /// <summary>
        /// The name of the chosen source, saved with the field.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// The name of the chosen value of the source, saved with the field.
        /// </summary>
        public string PropertyName { get; set; }

        [XmlIgnore]
        public IDataProviderPropSource PropSource
        {
            get { return propSource; }
            set
            {
                if (propSource != null)
                {
                    propSource.PropertyChanged -= PropSource_PropertyChanged;
                }
                propSource = value;
                providers.Clear();
                if (value != null)
                {
                    value.PropertyChanged += PropSource_PropertyChanged;
                    providers.Add(new DataProviderSource("DATA_SET", () => propSource.ChildCalContext));
                    providers.Add(new DataProviderSource("USER_FIELDS", () => propSource.TheAppContext.CurrentWorkflow == null ? null : propSource.TheAppContext.CurrentWorkflow.UserFieldSource));
                    foreach (KeyValuePair<string, ICalDataSourceProvider> shared in sharedProviders)
                    {
                        ICalDataSourceProvider provider = shared.Value;
                        providers.Add(new DataProviderSource(shared.Key, () => provider));
                    }
                }
                MyDataSource = providers.FirstOrDefault(p => p.ProviderName == ProviderName) ?? providers.FirstOrDefault();
            }
        }

        [XmlIgnore]
        public ObservableCollection<DataProviderSource> Providers
        {
            get { return providers; }
        }

        /// <summary>
        /// The chosen source; choosing one keeps the value name when the source gives it.
        /// </summary>
        [XmlIgnore]
        public DataProviderSource MyDataSource
        {
            get { return myDataSource; }
            set
            {
                if (myDataSource != null)
                {
                    myDataSource.PropertyChanged -= MyDataSource_PropertyChanged;
                }
                myDataSource = value;
                if (value != null)
                {
                    ProviderName = value.ProviderName;
                    value.CurrentPropertyName = value.PropertyNames.FirstOrDefault(n => n.Key == PropertyName);
                    value.PropertyChanged += MyDataSource_PropertyChanged;
                }
                OnPropertyChanged("MyDataSource");
            }
        }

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

        /// <summary>
        /// Opens the editor of the workflow's user fields; the values are read again after.
        /// </summary>
        public void PromptUserFields()
        {
            Workflow workflow = propSource == null ? null : propSource.TheAppContext.CurrentWorkflow;
            if (workflow != null)
            {
                IUserFieldEditor editor = UI_Provider.Provider.NewUserFieldEditor();
                editor.DataContext = workflow;
                editor.ShowDialog();
                if (myDataSource != null)
                {
                    myDataSource.Refresh();
                }
            }
        }

        private void PropSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (myDataSource != null && e.PropertyName == "ChildCalContext")
            {
                myDataSource.Refresh();
            }
        }

        private void MyDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPropertyName")
            {
                PropertyName = myDataSource.CurrentPropertyName.Key;
            }
        }
    }

    /// <summary>
    /// A source of field values and the value chosen from it. Names are shown through the
    /// language table; an unknown value or a missing source gives an empty text.
    /// </summary>
    public class DataProviderSource : PropertiesControlVM
    {
        private readonly Func<ICalDataSourceProvider> provider;
        private KeyValuePair<string, string> currentPropertyName;
        private IFieldValue propertyValue;

        public DataProviderSource(string providerName, Func<ICalDataSourceProvider> provider)
        {
            ProviderName = providerName;
            this.provider = provider;
        }

        public string ProviderName { get; private set; }

        public KeyValuePair<string, string>[] PropertyNames
        {
            get
            {
                ICalDataSourceProvider source = provider();
                return (source == null ? new string[0] : source.PropertyNames).Select(n => new KeyValuePair<string, string>(n, Localizer.LOC(n))).ToArray();
            }
        }

        public KeyValuePair<string, string> CurrentPropertyName
        {
            get { return currentPropertyName; }
            set
            {
                currentPropertyName = value;
                propertyValue = null;
                OnPropertyChanged("CurrentPropertyName");
                OnPropertyChanged("PropertyValue");
            }
        }

        public IFieldValue PropertyValue
        {
            get
            {
                if (propertyValue == null)
                {
                    ICalDataSourceProvider source = provider();
                    propertyValue = (source == null || currentPropertyName.Key == null ? null : source.GetPropertyValue(currentPropertyName.Key)) ?? new StringFieldValue(string.Empty);
                }
                return propertyValue;
            }
        }

        /// <summary>
        /// Reads the names and the value again (the source or its values changed).
        /// </summary>
        public void Refresh()
        {
            propertyValue = null;
            OnPropertyChanged("PropertyNames");
            OnPropertyChanged("PropertyValue");
        }

        public override string ToString()
        {
            return Localizer.LOC(ProviderName);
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
