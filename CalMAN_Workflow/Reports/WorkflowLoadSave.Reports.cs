using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Report files: a report file (.crfx, plain or encrypted like a workflow file) is the XML
    /// serialization of a ReportWorkflow; a report template is a workflow file.
    /// </summary>
    public partial class WorkflowLoadSave
    {
        public const string ReportExtension = ".crfx";

        /// <summary>
        /// The folder of the program's report templates, beside its workflow folder.
        /// </summary>
        public string ReportPath
        {
            get { return Path.Combine(Path.GetDirectoryName(WorkflowPath.TrimEnd(Path.DirectorySeparatorChar)), "Reports"); }
        }

        /// <summary>
        /// Asks for a report file or report template to load.
        /// </summary>
        public bool PromptLoadReportFileName(out string fileName)
        {
            return PromptReportFileName(true, null, out fileName);
        }

        /// <summary>
        /// Asks for a report file, starting in the folder of the last one (else the user's
        /// custom reports folder), which becomes the last one.
        /// </summary>
        internal bool PromptReportFileName(bool open, string initialName, out string fileName)
        {
            Preferences preferences = context.CurrentAppSettings.UI_Preferences;
            using (FileDialog dialog = open ? (FileDialog)new OpenFileDialog() : new SaveFileDialog())
            {
                dialog.Filter = string.Format(open ? "{0} (*{1};*{2})|*{1};*{2}" : "{0} (*{1})|*{1}", Localizer.LOC("FILES_CRFX"), ReportExtension, WorkflowExtension);
                dialog.InitialDirectory = Directory.Exists(preferences.LastReportPath) ? preferences.LastReportPath : context.ConfigManager.UsersFileInfo.CustReportsDirPath;
                dialog.FileName = initialName;
                fileName = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
            if (fileName != null)
            {
                preferences.LastReportPath = Path.GetDirectoryName(fileName);
            }
            return fileName != null;
        }

        /// <summary>
        /// The saved report in a report file, or null when the file holds a workflow (a
        /// template) instead.
        /// </summary>
        public static ReportWorkflow ReadReport(string path, out Workflow template)
        {
            XElement data = ReadFile(path);
            template = null;
            if (data.Name.LocalName != "ReportWorkflow")
            {
                data.Descendants("DataHistory").Remove();
                template = WorkflowComponent.FromSaveData<Workflow>(data);
                return null;
            }
            var report = WorkflowComponent.FromSaveData<ReportWorkflow>(data);
            report.OriginalWorkflowBaseFullPath = path;
            report.MarkSaved();
            return report;
        }

        public static void WriteReport(ReportWorkflow report, string path, bool encrypted)
        {
            WriteFile(report.GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow), path, encrypted);
            report.OriginalWorkflowBaseFullPath = path;
            report.MarkSaved();
        }
    }

    /// <summary>
    /// A workflow's reports: which of the program's report templates it offers, and the
    /// filling of the current report with its data.
    /// </summary>
    public partial class Workflow
    {
        private ReportsManager reportsManager;
        private readonly ObservableCollection<AvailableReport> licensedReportsAvailablity = new ObservableCollection<AvailableReport>();

        [XmlIgnore]
        public ReportsManager ReportsManager
        {
            get { return reportsManager ?? (reportsManager = new ReportsManager(this)); }
        }

        /// <summary>
        /// The program's report templates, by name, that the workflow offers (IsAvailable) or
        /// not; a template it does not list is not offered.
        /// </summary>
        public ObservableCollection<AvailableReport> LicensedReportsAvailablity
        {
            get { return licensedReportsAvailablity; }
        }

        public class AvailableReport
        {
            [XmlAttribute]
            public string Name { get; set; }

            [XmlAttribute]
            public bool IsAvailable { get; set; }
        }
    }

    /// <summary>
    /// The reports the user can load: the program's report templates the current workflow
    /// offers, then the user's own report files.
    /// </summary>
    public class AvailableReportsList : SimpleDependencyObject
    {
        private readonly CalAppContext context;
        private ReadOnlyCollection<WorkflowInfo> reports;

        internal AvailableReportsList(CalAppContext context)
        {
            this.context = context;
            context.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentWorkflow")
                {
                    ForceAvailableReportsUpdate();
                }
            };
        }

        /// <summary>
        /// The program's report templates (workflow files of its report folder).
        /// </summary>
        public ReadOnlyCollection<WorkflowInfo> LicensedList
        {
            get { return WorkflowLoadSave.ListFiles(context.WFLoadSave.ReportPath, WorkflowLoadSave.WorkflowExtension); }
        }

        public ReadOnlyCollection<WorkflowInfo> Reports
        {
            get
            {
                if (reports == null)
                {
                    Workflow workflow = context.CurrentWorkflow;
                    var offered = LicensedList.Where(r => workflow != null && workflow.LicensedReportsAvailablity.Any(a => a.IsAvailable && a.Name == r.Name));
                    reports = offered.Concat(WorkflowLoadSave.ListFiles(context.ConfigManager.UsersFileInfo.CustReportsDirPath, WorkflowLoadSave.ReportExtension)).ToList().AsReadOnly();
                }
                return reports;
            }
        }

        /// <summary>
        /// Lists the reports again (after the files or the workflow's choice changed).
        /// </summary>
        public void ForceAvailableReportsUpdate()
        {
            reports = null;
            OnPropertyChanged("Reports");
        }
    }
}
