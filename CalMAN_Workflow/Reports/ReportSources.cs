using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A page of a report: the data history its windows show comes from its source.
    /// </summary>
    public partial class ReportPage
    {
        public static readonly SimpleDependencyProperty SelectedHistoryProperty = SimpleDependencyProperty.Register("SelectedHistory", typeof(DataHistory), typeof(ReportPage));

        private ReportSource source;
        private VisibilityBoolLogicProperty visibilityProp;
        private bool unhookToggle;

        /// <summary>
        /// Where the page's data comes from.
        /// </summary>
        public ReportSource Source
        {
            get { return source ?? (Source = new ReportSource()); }
            set
            {
                source = value ?? new ReportSource();
                source.Page = this;
            }
        }

        /// <summary>
        /// Whether the page is shown and printed; its statement reads the page's own data.
        /// </summary>
        public VisibilityBoolLogicProperty VisibilityProp
        {
            get { return visibilityProp ?? (VisibilityProp = new VisibilityBoolLogicProperty()); }
            set
            {
                visibilityProp = value ?? new VisibilityBoolLogicProperty();
                visibilityProp.Context = new ChildWindowBaseVM(new ChildWindow { WorkflowParent = this });
            }
        }

        /// <summary>
        /// The data history whose data the page's windows show, as its source found it when
        /// the data was last pulled.
        /// </summary>
        [XmlIgnore]
        public DataHistory SelectedHistory
        {
            get { return (DataHistory)GetValue(SelectedHistoryProperty); }
            set { SetValue(SelectedHistoryProperty, value); }
        }

        /// <summary>
        /// Set when the page is dropped from view: it lets go of its data and pulls none again.
        /// </summary>
        [XmlIgnore]
        public bool UnhookToggle
        {
            get { return unhookToggle; }
            set
            {
                unhookToggle = value;
                if (value)
                {
                    SelectedHistory = null;
                }
            }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { VisibilityProp });
        }
    }

    /// <summary>
    /// The data a report page shows: the first data history its DataSourceProp names in the
    /// workflow the report pulls its data from.
    /// </summary>
    public class ReportSource
    {
        private DataSourceProperty dataSourceProp = new DataSourceProperty();

        public DataSourceProperty DataSourceProp
        {
            get { return dataSourceProp; }
            set { dataSourceProp = value ?? new DataSourceProperty(); }
        }

        internal ReportPage Page { get; set; }

        /// <summary>
        /// The title of the page the source feeds.
        /// </summary>
        public string Title
        {
            get { return Page == null ? string.Empty : Page.TitleProp.Title; }
        }

        internal DataHistory FindHistory(Workflow workflow)
        {
            WorkflowContextIndex index;
            IContextInfo context = dataSourceProp.GetContexts(workflow).FirstOrDefault();
            return workflow.TryFindIndex(context, out index) ? workflow.LayoutCategories[index.Index1].Layouts[index.Index2].History[index.Index3] as DataHistory : null;
        }
    }

    /// <summary>
    /// The data sources of a report, one for each of its pages: adding a source adds a page,
    /// removing one removes its page (the last page stays).
    /// </summary>
    public class ReportSourcesManager : SimpleDependencyObject
    {
        private readonly Report report;

        public ReportSourcesManager(Report report)
        {
            this.report = report;
        }

        internal Report Report
        {
            get { return report; }
        }

        public ReadOnlyCollection<ReportSource> ReportSources
        {
            get { return report.History.OfType<ReportPage>().Select(p => p.Source).ToList().AsReadOnly(); }
        }

        public bool CanRemoveSource
        {
            get { return report.History.Count > 1; }
        }

        public void AddReportSource()
        {
            new PageCountProperty(report).AddReportPage();
            Changed();
        }

        public void RemoveReportSource(ReportSource source)
        {
            if (source != null && CanRemoveSource && report.History.Remove(source.Page))
            {
                report.SelectedHistory = report.History.FirstOrDefault();
                Changed();
            }
        }

        private void Changed()
        {
            OnPropertyChanged("ReportSources");
            OnPropertyChanged("CanRemoveSource");
        }
    }

    /// <summary>
    /// Opens the editor of a report's data sources.
    /// </summary>
    public partial class ReportSourceEditorProperty
    {
        private readonly ReportSourcesManager manager;

        public ReportSourceEditorProperty(ReportSourcesManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Shows the sources editor; the report then pulls its data again.
        /// </summary>
        public void ShowSourcesEditor()
        {
            if (manager != null && UI_Provider.Provider != null)
            {
                UI_Provider.Provider.NewReportSourcesEditor(manager).ShowDialog();
                manager.Report.PullData();
            }
        }
    }

    /// <summary>
    /// The reports side of a workflow: it fills the application's current report with this
    /// workflow's data.
    /// </summary>
    public class ReportsManager
    {
        private readonly Workflow workflow;

        public ReportsManager(Workflow workflow)
        {
            this.workflow = workflow;
        }

        /// <summary>
        /// Each page of the current report takes the data history its source names in this
        /// workflow (none when the source names none).
        /// </summary>
        public void ImportData()
        {
            CalAppContext context = workflow.MainAppContext;
            if (context != null)
            {
                foreach (Report report in context.CurrentReport.Reports)
                {
                    report.PullData(workflow);
                }
            }
        }
    }

    /// <summary>
    /// The editor of a report's data sources.
    /// </summary>
    public interface IReportSourcesEditor
    {
        DialogResult ShowDialog();
    }

    /// <summary>
    /// Asks which report of a report template to load, and whether to load the template as
    /// the workflow too (ImportReport false).
    /// </summary>
    public interface IReportImportWindow
    {
        bool ImportReport { get; set; }

        List<XML_Layout> Reports { get; set; }

        XML_Layout SelectedReport { get; set; }

        DialogResult ShowDialog();
    }
}

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        CalMAN_Workflow.IReportSourcesEditor NewReportSourcesEditor(CalMAN_Workflow.ReportSourcesManager manager);

        CalMAN_Workflow.IReportImportWindow NewReportImportWindow();
    }
}
