using System;
using System.Diagnostics;
using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The main window: the main menu, the hardware status strip, the workflow tree, tabs and
    /// canvas, the property and help panels, and the report view.
    /// </summary>
    public partial class Window1 : Window, IMainUI
    {
        public Window1(Window1VM mainWindowVM)
        {
            MainWindowVM = mainWindowVM;
            DataContext = mainWindowVM;
            InitializeComponent();
            mainWindowVM.ChildWindowRequested += ChildWindowRequested;
            shortcuts = new ShortcutCommands(mainWindowVM);
        }

        private readonly ShortcutCommands shortcuts;

        public Window1VM MainWindowVM { get; private set; }

        /// <summary>
        /// The hardware status strip.
        /// </summary>
        public IHardwaresStatusUI HardwarePanels
        {
            get { return hardwarePanelsHost.Content as IHardwaresStatusUI; }
        }

        /// <summary>
        /// Starts the downloaded update package and closes the program, so it can be replaced.
        /// </summary>
        public void LaunchUpgrade_ExitApp(string packagePath)
        {
            Process.Start(packagePath);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Keeps the connected hardware and the settings for the next start.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindowVM.CurrentAppSettings.RememberHardware(MainWindowVM.TheContextManager);
            MainWindowVM.CurrentAppSettings.Save();
            base.OnClosed(e);
        }

        /// <summary>
        /// Brings the property or help panel into view when the core asks for it; in report
        /// mode, where the panels are hidden until asked for, it shows them.
        /// </summary>
        private void ChildWindowRequested(ChildWindow window, ChildWindowRequestType requestType)
        {
            if (MainWindowVM.CurrentWindowMode == WindowDisplayModes.ReportMode)
            {
                sidePanel.SetCurrentValue(VisibilityProperty, Visibility.Visible);
            }
            if (window == ChildWindow.HelpPanel)
            {
                helpPanel.BringIntoView();
            }
            else
            {
                propertyPanel.BringIntoView();
            }
        }

        /// <summary>
        /// The keyboard shortcuts (Alt and Ctrl with a key) run their actions.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            shortcuts.DoKeyboardShortcut(e);
        }

        private void MainMenu_PrintRequest(object sender, RoutedEventArgs e)
        {
            MainWindowVM.MakeReportRequest(ReportRequestType.Print);
        }

        private void DesignMode_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindowVM.CurrentWorkflow != null)
            {
                MainWindowVM.HandleUserRequestedDesignMode(!MainWindowVM.CurrentWorkflow.IsInDesignMode);
            }
        }

        private void WorkflowImages_Click(object sender, RoutedEventArgs e)
        {
            UI_Provider.Provider.NewWorkflowImageEditor(MainWindowVM.CurrentWorkflow).ShowDialog();
        }

        private void WorkflowTabs_HelpMenuRequest(object sender, EventArgs e)
        {
            MainWindowVM.MakeChildWindowRequest(null, ChildWindowRequestType.GenericHelp);
        }

        private void WorkflowTabs_PropertiesMenuRequest(object sender, EventArgs e)
        {
            MainWindowVM.MakeChildWindowRequest(null, ChildWindowRequestType.Main);
        }
    }
}
