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
            // An error nothing else handled is offered to the user as an error report.
            DispatcherUnhandledException += (sender, args) =>
            {
                CalBugs.ErrorReport.Offer(args.Exception);
                args.Handled = true;
            };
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
            // The nag comes first: a licence activated in it names the first workflow to open.
            mainWindow.MainWindowVM.ShowLicenseNag();
            mainWindow.MainWindowVM.OpenStartWorkflow();
        }
    }
}
