/*
 * Backs the About window and the menu captions that announce an update. When the user asks for a
 * version check, the click handler queries VersionCheck. It then launches a prepared upgrade
 * through the main window, shows a prompt carrying the info link, or does nothing. The converter
 * reads the same UpdatePackageReady setting on the main window to swap menu captions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            // Making the main window the owner keeps this window above it and closes it along with
            // it.
            this.Owner = App.Current.MainWindow;
            this.Icon = null;
        }

        protected void CheckVersion_Click(object sender, RoutedEventArgs e)
        {
            Version appver = Assembly.GetExecutingAssembly().GetName().Version;
            bool newupdates = false;
            Version newver;
            String infoURL;
            bool outdated = VersionCheck.IsVersionOutdated(appver, out newupdates, out newver, out infoURL);
            // IsVersionOutdated reports through newupdates whether the check produced anything to
            // act on; when it did not, the handler returns without any prompt.
            if (!newupdates)
                return;

            // try to auto-updater launch 
            if (Util.IsAutoUpdate() && ((Window1)System.Windows.Application.Current.MainWindow).MainWindowVM.CurrentAppSettings.UpdatePackageReady && outdated)
            {
                ((Window1)System.Windows.Application.Current.MainWindow).LaunchUpgrade_ExitApp(((Window1)System.Windows.Application.Current.MainWindow).MainWindowVM.CurrentAppSettings.UpdatePackageName);
            }
            else // prompt and open website on user response
            if (outdated)
            {
                Popup_Windows.VerPrompt vp = new Popup_Windows.VerPrompt(Localizer.LOC("A_NEW_VERSION_IS_AVAILABLE"), infoURL);
                vp.Owner = this;
                vp.ShowDialog();
            }
            else
            {
                // When the running version is current, a prompt appears only if the check supplied
                // a non-blank info link.
                if (!string.IsNullOrWhiteSpace(infoURL))
                {
                    Popup_Windows.VerPrompt vp = new Popup_Windows.VerPrompt(Localizer.LOC("RUNNING_LATEST_VERSION"), infoURL);
                    vp.Owner = this;
                    vp.ShowDialog();
                }
            }
        }
    }

    /// <summary>
    ///  Value Converter for the About and Exit menu. These need to change to indicate an upgrade
    ///  to the user
    /// </summary>
    public class VersionCheckConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Ignores value and uses parameter as the localization key. With an update package ready,
        /// the key MainMenu_About becomes MainMenu_About_Upgrade and every other key becomes
        /// Exit_And_Update; if the main window is not a Window1, or no package is ready, the text
        /// for the key itself is returned.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringKey = parameter as string;
            string menuName = Localizer.LOC(stringKey);
            CalUI.Window1 mainWin = App.Current?.MainWindow as CalUI.Window1;
            if (mainWin != null)
            {
                if (mainWin.MainWindowVM.CurrentAppSettings.UpdatePackageReady)
                {
                    if (stringKey == "MainMenu_About")
                    {
                        menuName = Localizer.LOC("MainMenu_About_Upgrade");
                    }
                    else
                        menuName = Localizer.LOC("Exit_And_Update");
                }
            }

            return menuName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
