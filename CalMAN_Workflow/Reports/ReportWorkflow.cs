using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What a report request asks of the main window: the report shown as a print preview
    /// (NormalReport), printed, or saved as PDF.
    /// </summary>
    public enum ReportRequestType
    {
        NormalReport,
        Print,
        SaveToPDF
    }

    /// <summary>
    /// A report document, made from a workflow (or a report template, which is a workflow
    /// file): each layout becomes a page of a report, showing the data of the current
    /// workflow's layout at the same place. Saved as a report file (its XML serialization).
    /// </summary>
    [XmlRoot("ReportWorkflow")]
    public partial class ReportWorkflow
    {
        public static readonly SimpleDependencyProperty SelectedReportProperty = SimpleDependencyProperty.Register("SelectedReport", typeof(Report), typeof(ReportWorkflow));

        private readonly ObservableCollection<Report> reports;
        private readonly RestoreQueue restoreQueue = new RestoreQueue();
        private string savedDesign;

        public ReportWorkflow()
        {
            reports = new OwnedCollection<Report>(this);
        }

        public ObservableCollection<Report> Reports
        {
            get { return reports; }
        }

        /// <summary>
        /// The report shown, printed and saved as PDF.
        /// </summary>
        [XmlIgnore]
        public Report SelectedReport
        {
            get { return (Report)GetValue(SelectedReportProperty); }
            set { SetValue(SelectedReportProperty, value); }
        }

        /// <summary>
        /// The pages whose child windows are still to be made from their saved form.
        /// </summary>
        [XmlIgnore]
        public RestoreQueue RestoreQueue
        {
            get { return restoreQueue; }
        }

        /// <summary>
        /// Whether the report's design was changed (in design mode) since it was made, loaded
        /// or saved.
        /// </summary>
        [XmlIgnore]
        public bool SessionUsedDesignMode
        {
            get { return savedDesign != GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow).ToString(); }
        }

        internal void MarkSaved()
        {
            savedDesign = GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow).ToString();
        }

        /// <summary>
        /// A report of the layouts of categories: one page per layout, with the layout's title
        /// and a copy of its child windows, showing the data of the layout at the same place of
        /// the current workflow (its selected history). The images and canvas size are those of
        /// workflow.
        /// </summary>
        internal static ReportWorkflow FromWorkflow(Workflow workflow, IEnumerable<LayoutCategory> categories, string title, string path)
        {
            var reportWorkflow = new ReportWorkflow
            {
                TitleProp = new TitleProperty(workflow.TitleProp.Title),
                OriginalWorkflowBaseFullPath = path,
                OriginalWindowWidth = workflow.OriginalWindowWidth,
                OriginalWindowHeight = workflow.OriginalWindowHeight
            };
            foreach (WorkflowImage image in workflow.WorkflowImages)
            {
                reportWorkflow.WorkflowImages.Add(new WorkflowImage(image.ID) { Name = image.Name, CurrentImageData = image.CurrentImageData });
            }
            var report = new Report { TitleProp = new TitleProperty(title) };
            foreach (LayoutCategory category in categories)
            {
                int c = workflow.LayoutCategories.IndexOf(category);
                for (int l = 0; l < category.Layouts.Count; l++)
                {
                    var page = new ReportPage { TitleProp = new TitleProperty(category.Layouts[l].TitleProp.Title), SavedChildWindows = category.Layouts[l].SavedChildWindows };
                    page.Source.DataSourceProp.Locations.Add(new DataSourceLocation { Category = c, Layout = l, History = -1 });
                    report.History.Add(page);
                }
            }
            if (report.History.Count == 0)
            {
                report.History.Add(new ReportPage { TitleProp = new TitleProperty(Localizer.LOC("REPORT_PAGE") + " 1") });
            }
            reportWorkflow.Reports.Add(report);
            reportWorkflow.OnRestored();
            reportWorkflow.MarkSaved();
            return reportWorkflow;
        }

        public override IEnumerable<ChildWindow> GetAllChildWindows()
        {
            return reports.SelectMany(r => r.History).SelectMany(p => p.ChildWindows);
        }

        protected internal override void SelectChild(WorkflowComponent child)
        {
            SelectedReport = child as Report;
        }

        /// <summary>
        /// Selects the first report and its first page, and queues every page's windows.
        /// </summary>
        protected internal override void OnRestored()
        {
            foreach (Report report in reports)
            {
                report.OnRestored();
                foreach (ReportPage page in report.History.OfType<ReportPage>())
                {
                    restoreQueue.Add(page);
                }
            }
            SelectedReport = reports.FirstOrDefault();
        }
    }

    /// <summary>
    /// Report pages whose child windows are made from their saved form once the queue is
    /// started (a page also makes its own the first time they are asked for).
    /// </summary>
    public class RestoreQueue
    {
        private readonly Queue<ReportPage> pages = new Queue<ReportPage>();

        internal void Add(ReportPage page)
        {
            pages.Enqueue(page);
        }

        /// <summary>
        /// Makes the child windows of the queued pages, in order.
        /// </summary>
        public void StartQueue()
        {
            while (pages.Count > 0)
            {
                pages.Dequeue().RestoreWindows();
            }
        }
    }

    /// <summary>
    /// A report: its pages, their size and their data sources.
    /// </summary>
    public partial class Report
    {
        private PageSizeProperty pageSizeProp = new PageSizeProperty();
        private readonly PageCountProperty pageCountProp;
        private readonly ReportSourceEditorProperty sourceEditorProp;

        public Report()
        {
            pageCountProp = new PageCountProperty(this);
            sourceEditorProp = new ReportSourceEditorProperty(new ReportSourcesManager(this));
        }

        public PageSizeProperty PageSizeProp
        {
            get { return pageSizeProp; }
            set { pageSizeProp = value ?? new PageSizeProperty(); }
        }

        /// <summary>
        /// Each page still in view takes the data history its source names in workflow.
        /// </summary>
        internal void PullData(Workflow workflow)
        {
            foreach (ReportPage page in History.OfType<ReportPage>().Where(p => !p.UnhookToggle))
            {
                page.SelectedHistory = workflow == null ? null : page.Source.FindHistory(workflow);
            }
        }

        /// <summary>
        /// Pulls the data of the application's current workflow.
        /// </summary>
        internal void PullData()
        {
            CalAppContext context = MainAppContext;
            PullData(context == null ? null : context.CurrentWorkflow);
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { pageSizeProp, pageCountProp, sourceEditorProp });
        }
    }
}
