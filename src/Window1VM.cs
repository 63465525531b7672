using System.IO;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The main window's view model: the application context, plus what the main window shows
    /// (the workflow's name, the window mode). It opens the windows the core asks for; the
    /// opening of each area's windows stands beside them (Window1VM.&lt;area&gt;.cs).
    /// </summary>
    public partial class Window1VM : CalAppContext
    {
        private string workFlowName;
        private WindowDisplayModes currentWindowMode;

        public Window1VM(Bootstrapper loader) : base(loader)
        {
            GlobalHardware = new AppContextAsHardwareConsumer(this);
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
    }
}
