using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The reports side of the application context: the current report, making, loading and
    /// saving reports, and report requests (preview, print, PDF) to the main window.
    /// </summary>
    public partial class CalAppContext
    {
        public static readonly SimpleDependencyProperty CurrentReportProperty = SimpleDependencyProperty.Register("CurrentReport", typeof(ReportWorkflow), typeof(CalAppContext), CurrentReportChanged);

        private static XmlDocument printInfo;
        private AvailableReportsList availableReports;

        /// <summary>
        /// The report shown in report mode; until one is made or loaded, a new report of the
        /// current workflow.
        /// </summary>
        public ReportWorkflow CurrentReport
        {
            get
            {
                var report = (ReportWorkflow)GetValue(CurrentReportProperty);
                if (report == null)
                {
                    StartNewReport();
                    report = (ReportWorkflow)GetValue(CurrentReportProperty);
                }
                return report;
            }
            private set { SetValue(CurrentReportProperty, value); }
        }

        public AvailableReportsList AvailableReports
        {
            get { return availableReports ?? (availableReports = new AvailableReportsList(this)); }
        }

        /// <summary>
        /// The brand printed pages carry: PrintInfo.ccfx of the program's Config folder where
        /// there is one, else the program's brand.
        /// </summary>
        public static XmlDocument PrintInfo
        {
            get
            {
                if (printInfo == null && Bootstrapper.Instance != null)
                {
                    string path = Path.Combine(Bootstrapper.Instance.ConfigManager.LoaderFileInfo.ConfigDirPath, "PrintInfo.ccfx");
                    if (File.Exists(path))
                    {
                        printInfo = new XmlDocument();
                        printInfo.Load(path);
                    }
                }
                return printInfo ?? BrandInfo;
            }
        }

        private static void CurrentReportChanged(SimpleDependencyObject d, SimpleDependencyObject.DependencyPropertyChangedEventArgs e)
        {
            var oldReport = e.OldValue as ReportWorkflow;
            if (oldReport != null)
            {
                oldReport.AppContext = null;
            }
            ((ReportWorkflow)e.NewValue).AppContext = (CalAppContext)d;
        }

        /// <summary>
        /// Makes a new report of the current workflow: a page for each of its layouts.
        /// </summary>
        public void StartNewReport()
        {
            Workflow workflow = CurrentWorkflow ?? new Workflow();
            SetReport(ReportWorkflow.FromWorkflow(workflow, workflow.LayoutCategories, workflow.TitleProp.Title, workflow.WorkflowFileName), true);
        }

        /// <summary>
        /// Lets the user choose a report to load; false when none was loaded.
        /// </summary>
        public bool LoadReport()
        {
            ReportWorkflow before = CurrentReport;
            ChooseReport();
            return CurrentReport != before;
        }

        /// <summary>
        /// Shows the reports to load from; the main window's view model does.
        /// </summary>
        protected virtual void ChooseReport()
        {
        }

        /// <summary>
        /// Loads a report file, or makes a report of a template: of its one category, or of the
        /// category the user picks, who may also load the template as the workflow. Unless
        /// loadType is None, the report then pulls the current workflow's data. On failure the
        /// user is told and the current report stays.
        /// </summary>
        public bool LoadReportFromFile(string path, WorkflowSaveRestoreTypes loadType = WorkflowSaveRestoreTypes.Full)
        {
            ReportWorkflow report;
            Workflow template;
            try
            {
                report = WorkflowLoadSave.ReadReport(path, out template);
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("REPORT_LOAD_ERROR").Replace("{0}", path), string.Empty, MessageBoxIcon.Error);
                return false;
            }
            if (template != null)
            {
                List<LayoutCategory> categories = template.LayoutCategories.ToList();
                LayoutCategory category = categories.FirstOrDefault();
                if (categories.Count > 1 && UI_Provider.Provider != null)
                {
                    IReportImportWindow choice = UI_Provider.Provider.NewReportImportWindow();
                    choice.Reports = categories.Select(c => new XML_Layout(c.GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow))).ToList();
                    choice.SelectedReport = choice.Reports[0];
                    if (choice.ShowDialog() != DialogResult.OK || choice.SelectedReport == null)
                    {
                        return false;
                    }
                    category = categories[choice.Reports.IndexOf(choice.SelectedReport)];
                    if (!choice.ImportReport && (!ConfirmDiscard() || !LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.WF_FOLDER)))
                    {
                        return false;
                    }
                }
                report = ReportWorkflow.FromWorkflow(template, categories.Where(c => c == category), category == null ? template.TitleProp.Title : category.TitleProp.Title, path);
            }
            SetReport(report, loadType != WorkflowSaveRestoreTypes.None);
            return true;
        }

        /// <summary>
        /// Saves the current report to a report file the user names (encrypted, or plain XML).
        /// </summary>
        public void SaveReport(bool encrypted)
        {
            string path;
            ReportWorkflow report = CurrentReport;
            if (WFLoadSave.PromptReportFileName(false, report.TitleProp.Title, out path))
            {
                try
                {
                    WorkflowLoadSave.WriteReport(report, path, encrypted);
                    AvailableReports.ForceAvailableReportsUpdate();
                }
                catch (Exception ex)
                {
                    AppLogger.WriteExceptionMessage(ex);
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("REPORT_SAVE_ERROR").Replace("{0}", path), string.Empty, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Asks the main window to preview, print or save as PDF the selected report of the
        /// current report.
        /// </summary>
        public void MakeReportRequest(ReportRequestType requestType)
        {
            Report report = CurrentReport.SelectedReport;
            if (report != null)
            {
                OnReportRequest(report, requestType);
            }
        }

        /// <summary>
        /// Carries out a report request; the main window's view model does.
        /// </summary>
        protected virtual void OnReportRequest(Report report, ReportRequestType requestType)
        {
        }

        private void SetReport(ReportWorkflow report, bool pullData)
        {
            CurrentReport = report;
            if (pullData)
            {
                foreach (Report each in report.Reports)
                {
                    each.PullData();
                }
            }
        }
    }
}
