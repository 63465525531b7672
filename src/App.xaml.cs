using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The program's entry: the start-up splash screen loads the core and reconnects the
    /// hardware, then the main window opens.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UI_IUserInteraction.Interaction = new CalIOPrompt();
            DataProviderProperty.SharedProviders["DATE_TIME"] = new DateTimeSource();

            var splash = new StatusSplashScreen();
            splash.ShowDialog();
            if (!splash.Success)
            {
                Shutdown();
                return;
            }

            Window1 mainWindow = splash.mainWindow;
            MainWindow = mainWindow;
            CalIOPrompt.MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
            mainWindow.MainWindowVM.OpenStartWorkflow();
        }
    }
}
