using System.Windows.Controls;

using CalMAN_Workflow;
using System.Windows;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for Prefrences.xaml
    /// </summary>
    public partial class Prefrences : UserControl
    {
        public Prefrences()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get DataContext for easier handling (no cast required)
        /// </summary>
        OptionsSettingsVM OptionSettingsVM
        {
            get
            {
                // Returns null when the DataContext is missing or does not implement
                // IPreferencesDataContext. The browse handlers below do not check for null.
                return ((this.DataContext as IPreferencesDataContext) != null) ? (this.DataContext as IPreferencesDataContext).PrefsVM : null;
            }
        }

        public ChildWindowBaseVM ChildContext
        {
            set
            {
                // Each assignment builds a new view model and replaces the whole DataContext.
                // Bindings then re-evaluate against the new wrapper.
                OptionsSettingsVM opsVM = new OptionsSettingsVM(value);
                this.DataContext = new SimpleDataContext(opsVM);
            }
        }

        //this is just a wrapper for simple settings to allow them to be passed in and become the data context for the
        //control, it has no significance beyond that
        class SimpleDataContext : IPreferencesDataContext
        {
            /// <summary>
            /// The setter is private, so the wrapper's view model is fixed once it is constructed.
            /// </summary>
            public OptionsSettingsVM PrefsVM
            {
                get;
                private set;
            }

            public SimpleDataContext (OptionsSettingsVM vm)
            {
                PrefsVM = vm;
            }
        }

        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            string filename;
            // The path is stored only when the user confirms the dialog. A cancel leaves the
            // current setting unchanged.
            if (this.OptionSettingsVM.MainAppContext.WFLoadSave.PromptLoadWorkflowFileName(out filename))
            {
                OptionSettingsVM.MainAppContext.CurrentAppSettings.UI_Preferences.SpecificWorkflowPath = filename;
            }
        }

        private void ReportBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string filename;
            if (this.OptionSettingsVM.MainAppContext.WFLoadSave.PromptLoadReportFileName(out filename))
            {
                OptionSettingsVM.MainAppContext.CurrentAppSettings.UI_Preferences.SpecificReportPath = filename;
            }
        }
    }
}
