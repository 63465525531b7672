using System.Xml;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The running application: its configuration, settings, licensing, hardware and workflow.
    /// The main window's view model derives from it and opens the windows the core asks for.
    /// Other parts of this class live beside the matters they belong to.
    /// </summary>
    public abstract partial class CalAppContext : SimpleDependencyObject
    {
        protected CalAppContext(Bootstrapper loader)
        {
            Loader = loader;
            CurrentAppSettings = AppSettings.Load(loader.ConfigManager.UsersFileInfo.SettingsFilePath);
            string workflows = loader.ConfigManager.LoaderPaths.GetPath("Workflows");
            if (workflows != null)
            {
                WFLoadSave.WorkflowPath = workflows + System.IO.Path.DirectorySeparatorChar;
            }
            // Without a licence, only the program's own simulated meter is usable.
            FollowEnteredLayout();
            InitializeLicensing(loader.LicenseControler, LicensePermissions.Evaluation((int)MeterProductID.Simulated));
        }

        /// <summary>
        /// The brand file the program was started with (names, images, colours).
        /// </summary>
        public static XmlDocument BrandInfo { get; set; }

        public Bootstrapper Loader { get; private set; }

        public ConfigurationManager ConfigManager
        {
            get { return Loader.ConfigManager; }
        }

        public AppSettings CurrentAppSettings { get; private set; }

        public abstract void ShowAboutWindow();
        public abstract void ShowPreferences();
        public abstract void ShowLicensing();
        public abstract void ShowLogging();
        public abstract void ShowLevelsEditor();
        public abstract void ShowDiscIR_Editor();
        public abstract void ShowGamutTargetEditor();
        public abstract void ShowMeterProfiler();
        public abstract void ShowFindSource();
        public abstract void ShowFindDisplay();
    }
}
