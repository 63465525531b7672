using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What the licence settings panel works on: the context of its child window.
    /// </summary>
    public interface ILicenseSettingsDataContext
    {
        ChildWindowBaseVM LicenseContext { get; }
    }

    /// <summary>
    /// What the options panel works on.
    /// </summary>
    public interface IPreferencesDataContext
    {
        OptionsSettingsVM PrefsVM { get; }
    }

    /// <summary>
    /// The view model of the options panel: the application whose preferences it sets.
    /// </summary>
    public class OptionsSettingsVM
    {
        private readonly ChildWindowBaseVM childContext;

        public OptionsSettingsVM(ChildWindowBaseVM childContext)
        {
            this.childContext = childContext;
        }

        public CalAppContext MainAppContext
        {
            get { return childContext.TheAppContext; }
        }
    }

    /// <summary>
    /// A window of a layout showing the licence settings.
    /// </summary>
    public partial class LicenseSettingsWindow : ChildWindow, ILicenseSettingsDataContext
    {
        private ChildWindowBaseVM licenseContext;

        public LicenseSettingsWindow() : base(ChildWindowTypes.LicenseSettings)
        {
        }

        public ChildWindowBaseVM LicenseContext
        {
            get { return licenseContext ?? (licenseContext = new ChildWindowBaseVM(this)); }
        }
    }

    /// <summary>
    /// A window of a layout showing the options (preferences).
    /// </summary>
    public partial class PreferencesWindow : ChildWindow, IPreferencesDataContext
    {
        private OptionsSettingsVM prefsVM;

        public PreferencesWindow() : base(ChildWindowTypes.Preferences)
        {
        }

        public OptionsSettingsVM PrefsVM
        {
            get { return prefsVM ?? (prefsVM = new OptionsSettingsVM(new ChildWindowBaseVM(this))); }
        }
    }

    public partial class ChildWindowBaseVM
    {
        /// <summary>
        /// The loader the program was started with (its licence devices and server).
        /// </summary>
        public Bootstrapper Loader
        {
            get { return TheAppContext.Loader; }
        }

        /// <summary>
        /// The context of a window of the given kind shown on its own (from the main menu),
        /// outside any layout: the window belongs to the application's current workflow.
        /// </summary>
        public static ChildWindowBaseVM ForCurrentWorkflow(CalAppContext appContext, ChildWindowTypes kind)
        {
            ChildWindow window = ChildWindow.Create(kind);
            window.WorkflowParent = appContext.CurrentWorkflow;
            return new ChildWindowBaseVM(window);
        }
    }
}
