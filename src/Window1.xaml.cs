using System.Diagnostics;
using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The main window: the main menu, the hardware status strip, the workflow tree, tabs and
    /// canvas, and the property panel in design mode.
    /// </summary>
    public partial class Window1 : Window, IMainUI
    {
        public Window1(Window1VM mainWindowVM)
        {
            MainWindowVM = mainWindowVM;
            DataContext = mainWindowVM;
            InitializeComponent();
        }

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
    }
}
