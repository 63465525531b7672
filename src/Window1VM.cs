using System.IO;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The main window's view model: the application context, plus what the main window shows
    /// (the workflow's name, the window mode). It opens the windows the core asks for; each
    /// area of the program supplies the opening of its own windows beside them.
    /// </summary>
    public partial class Window1VM : CalAppContext
    {
        private string workFlowName;
        private WindowDisplayModes currentWindowMode;

        public Window1VM(Bootstrapper loader) : base(loader)
        {
        }

        /// <summary>
        /// The application context this view model is.
        /// </summary>
        public CalAppContext CurrentAppContext
        {
            get { return this; }
        }

        /// <summary>
        /// Where the current workflow came from: "category/name" of a built-in one, else "disk".
        /// </summary>
        public string WorkFlowName
        {
            get { return workFlowName; }
            set
            {
                if (workFlowName != value)
                {
                    workFlowName = value;
                    OnPropertyChanged("WorkFlowName");
                }
            }
        }

        /// <summary>
        /// Whether the main window shows the workflow or the report.
        /// </summary>
        public WindowDisplayModes CurrentWindowMode
        {
            get { return currentWindowMode; }
            set
            {
                if (currentWindowMode != value)
                {
                    currentWindowMode = value;
                    OnPropertyChanged("CurrentWindowMode");
                }
            }
        }

        public override void ShowAboutWindow() { OpenAboutWindow(); }
        public override void ShowPreferences() { OpenPreferences(); }
        public override void ShowLicensing() { OpenLicensing(); }
        public override void ShowLogging() { OpenLogging(); }
        public override void ShowLevelsEditor() { OpenLevelsEditor(); }
        public override void ShowDiscIR_Editor() { OpenDiscIR_Editor(); }
        public override void ShowGamutTargetEditor() { OpenGamutTargetEditor(); }
        public override void ShowMeterProfiler() { OpenMeterProfiler(); }
        public override void ShowFindSource() { OpenFindSource(); }
        public override void ShowFindDisplay() { OpenFindDisplay(); }
        public override void ShowStartCalibration() { OpenStartCalibration(); }
        public override void ShowFindCalibration() { OpenFindCalibration(); }
        public override void EditCalibration() { OpenEditCalibration(); }
        protected override void ShowSaveCalibration() { OpenSaveCalibration(); }

        /// <summary>
        /// Opens the workflow the program starts with: the first-run workflow once, else the
        /// workflow the preferences name, else a new one.
        /// </summary>
        public void OpenStartWorkflow()
        {
            Preferences preferences = CurrentAppSettings.UI_Preferences;
            string path = preferences.FirstRunWorkflowPath;
            preferences.FirstRunWorkflowPath = null;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                path = preferences.SpecificWorkflowPath;
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.WF_FOLDER))
            {
                StartNewWorkFlow(Localizer.LOC("NEW_WORKFLOW"));
            }
        }

        /// <summary>
        /// Saves the workflow with its data as the calibration session's file.
        /// </summary>
        protected override void SaveCalibrationFile(string path)
        {
            WFLoadSave.SaveWorkflowToFile(CurrentWorkflow, path, WorkflowSaveRestoreTypes.Full, true);
        }

        // The windows, each opened by the part of the program it belongs to.
        partial void OpenAboutWindow();
        partial void OpenPreferences();
        partial void OpenLicensing();
        partial void OpenLogging();
        partial void OpenLevelsEditor();
        partial void OpenDiscIR_Editor();
        partial void OpenGamutTargetEditor();
        partial void OpenMeterProfiler();
        partial void OpenFindSource();
        partial void OpenFindDisplay();
        partial void OpenStartCalibration();
        partial void OpenFindCalibration();
        partial void OpenEditCalibration();
        partial void OpenSaveCalibration();
    }
}
