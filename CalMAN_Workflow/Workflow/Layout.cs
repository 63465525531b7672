using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A group of layouts in a workflow's tree.
    /// </summary>
    public partial class LayoutCategory : WorkflowComponent
    {
        public static readonly SimpleDependencyProperty SelectedLayoutProperty = SimpleDependencyProperty.Register("SelectedLayout", typeof(Layout), typeof(LayoutCategory));

        private readonly ObservableCollection<Layout> layouts;

        public LayoutCategory()
        {
            layouts = new OwnedCollection<Layout>(this);
        }

        public ObservableCollection<Layout> Layouts
        {
            get { return layouts; }
        }

        [XmlIgnore]
        public Layout SelectedLayout
        {
            get { return (Layout)GetValue(SelectedLayoutProperty); }
            set { SetValue(SelectedLayoutProperty, value); }
        }

        /// <summary>
        /// Adds a layout with one empty data history.
        /// </summary>
        public void AddNewLayout()
        {
            var layout = new Layout { TitleProp = new TitleProperty(Localizer.LOC("NEW_LAYOUT")) };
            layout.OnRestored();
            Add(layout);
        }

        public void AddNewLayout(XElement saveData)
        {
            Add(FromSaveData<Layout>(saveData));
        }

        /// <summary>
        /// Adds a layout; the first one of an empty category becomes its selected one.
        /// </summary>
        private void Add(Layout layout)
        {
            layouts.Add(layout);
            if (SelectedLayout == null)
            {
                SelectedLayout = layout;
            }
        }

        public void RemoveLayout(Layout layout)
        {
            SelectedLayout = Remove(layouts, layout, SelectedLayout);
        }

        public void MoveUp(Layout layout)
        {
            Move(layouts, layout, -1);
        }

        public void MoveDown(Layout layout)
        {
            Move(layouts, layout, 1);
        }

        public override void ClearData()
        {
            foreach (Layout layout in layouts)
            {
                layout.ClearData();
            }
        }

        protected internal override void SelectChild(WorkflowComponent child)
        {
            SelectedLayout = child as Layout;
            base.SelectChild(child);
        }

        protected internal override void OnRestored()
        {
            foreach (Layout layout in layouts)
            {
                layout.OnRestored();
            }
            SelectedLayout = layouts.FirstOrDefault();
        }
    }

    /// <summary>
    /// What layouts and reports share: their history of data sets or report pages, one of
    /// which is selected.
    /// </summary>
    public abstract partial class LayoutReportBase : WorkflowComponent
    {
        public static readonly SimpleDependencyProperty SelectedHistoryProperty = SimpleDependencyProperty.Register("SelectedHistory", typeof(DataHistoryReportPageBase), typeof(LayoutReportBase));

        private readonly ObservableCollection<DataHistoryReportPageBase> history;

        protected LayoutReportBase()
        {
            history = new OwnedCollection<DataHistoryReportPageBase>(this);
        }

        [XmlArrayItem(typeof(DataHistory)), XmlArrayItem(typeof(ReportPage))]
        public ObservableCollection<DataHistoryReportPageBase> History
        {
            get { return history; }
        }

        [XmlIgnore]
        public DataHistoryReportPageBase SelectedHistory
        {
            get { return (DataHistoryReportPageBase)GetValue(SelectedHistoryProperty); }
            set { SetValue(SelectedHistoryProperty, value); }
        }

        public override void ClearData()
        {
            foreach (DataHistoryReportPageBase page in history)
            {
                page.ClearData();
            }
        }

        protected internal override void SelectChild(WorkflowComponent child)
        {
            SelectedHistory = child as DataHistoryReportPageBase;
            base.SelectChild(child);
        }

        protected internal override void OnRestored()
        {
            SelectedHistory = history.FirstOrDefault();
        }
    }

    /// <summary>
    /// A page of a workflow: the child windows it shows, and the data histories (tabs) of what
    /// was measured on it.
    /// </summary>
    public partial class Layout : LayoutReportBase
    {
        private readonly ObservableCollection<ChildWindow> childWindows;

        public Layout()
        {
            childWindows = new OwnedCollection<ChildWindow>(this);
        }

        [XmlIgnore]
        public ObservableCollection<ChildWindow> ChildWindows
        {
            get { return childWindows; }
        }

        /// <summary>
        /// The child windows in their saved form, as the workflow file holds them.
        /// </summary>
        [XmlArray("ChildWindows"), XmlArrayItem("ChildWindow")]
        public ChildWindowSaved[] SavedChildWindows
        {
            get { return ChildWindowSaved.Save(childWindows); }
            set { ChildWindowSaved.Restore(childWindows, value); }
        }

        /// <summary>
        /// Adds an empty data history, titled by its number.
        /// </summary>
        public DataHistory AddNewDataHistory()
        {
            var newHistory = new DataHistory { TitleProp = new TitleProperty(Localizer.LOC("DATA_HISTORY") + " " + (History.Count + 1)) };
            History.Add(newHistory);
            DataChanged();
            return newHistory;
        }

        /// <summary>
        /// Removes a data history; the last one stays.
        /// </summary>
        public void RemoveHistory(DataHistory oldHistory)
        {
            if (History.Count > 1 && History.Contains(oldHistory))
            {
                SelectedHistory = Remove(History, oldHistory, SelectedHistory);
                DataChanged();
            }
        }

        protected internal override void OnRestored()
        {
            if (History.Count == 0)
            {
                AddNewDataHistory();
            }
            base.OnRestored();
        }
    }

    /// <summary>
    /// A report of a report workflow: its pages.
    /// </summary>
    public partial class Report : LayoutReportBase
    {
        public void AddNewReportPage(XElement saveData)
        {
            History.Add(FromSaveData<ReportPage>(saveData));
        }
    }
}
