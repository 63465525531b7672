using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class Window1VM
    {
        public override void ShowAboutWindow()
        {
            new AboutWindow().ShowDialog();
        }

        /// <summary>
        /// Shows the licence settings on their own, for the current workflow.
        /// </summary>
        public override void ShowLicensing()
        {
            var settings = new LicenseSettings { ChildContext = ChildWindowBaseVM.ForCurrentWorkflow(this, ChildWindowTypes.LicenseSettings) };
            new Window { Title = Localizer.LOC("LicenseSettings"), Content = settings, SizeToContent = SizeToContent.WidthAndHeight, Owner = Application.Current.MainWindow }.ShowDialog();
        }

        /// <summary>
        /// Shows the preferences; they are saved to the settings file when the window closes.
        /// </summary>
        public override void ShowPreferences()
        {
            new Window { Title = Localizer.LOC("Preferences"), Content = new UI_Prefrences { MainAppContext = this }, Width = 600, Height = 400, Owner = Application.Current.MainWindow }.ShowDialog();
            CurrentAppSettings.Save();
        }

        /// <summary>
        /// The start-up licence check: without a licence, the evaluation nag, where a licence
        /// can be activated. Call once the main window is shown.
        /// </summary>
        public void ShowLicenseNag()
        {
            if (LicensedFeatures.CurrentPermissions.IsEval)
            {
                var nag = new LicensingNagWindow { DataContext = this, Owner = Application.Current.MainWindow };
                nag.SetEvalText();
                nag.ShowDialog();
            }
        }
    }
}
