/*
 * Code-behind for a display settings panel. Nearly every handler checks that the DataContext is a
 * UI_DisplaySettingsVM and then forwards the request to it or to its MainAppContext, so with any
 * other DataContext the buttons do nothing. The exception is the 3D LUT browse button, which opens
 * a save dialog and writes the chosen path, without its extension, into the display hardware
 * response.
 */
using Cal.CalIO;
using CalMAN_Workflow;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UI_DisplaySettings.xaml
    /// </summary>
    public partial class UI_DisplaySettings : UserControl
    {
        public UI_DisplaySettings()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads the header label built by InitializeComponent.
        /// </summary>
        public String Title
        {
            get
            {
                return this.headerLabel.Text;
            }
        }

        /// <summary>
        /// Proxies the view model's ContextScope. It returns NONE and ignores assignments when no
        /// UI_DisplaySettingsVM is bound.
        /// </summary>
        public ContextScopes contextscope
        {
            get
            {
                if (DataContext is UI_DisplaySettingsVM)
                    return (DataContext as UI_DisplaySettingsVM).ContextScope;
                else
                    return ContextScopes.NONE;
            }
            set
            {
                if (DataContext is UI_DisplaySettingsVM)
                    (DataContext as UI_DisplaySettingsVM).ContextScope = value;
            }
        }

        #region Events

        private void DisconnectDisplay(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).DisconnectCurrent();
        }

        /// <summary>
        /// The COM port list is refreshed each time the dropdown opens, so ports that appeared
        /// since the last open are listed.
        /// </summary>
        private void ComportSelector_DropDownOpened(object sender, EventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).UpdateComPorts();
        }

        private void ReInitDisplay(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).ReInitDisplay();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).MainAppContext.ShowFindDisplay();
        }

        private void OpenDDC_Window(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).MainAppContext.ShowDDC_Window();

        }

        private void LoadLUT_FromLog(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
            {
                // An exception from loading is logged here instead of leaving the click handler
                // and reaching the WPF dispatcher unhandled.
                try
                {
                    (this.DataContext as UI_DisplaySettingsVM).LoadLUT_FromLog();
                }
                catch (Exception ex)
                {
                    AppLogger.WriteExceptionMessage(ex);
                }
            }

        }
       
        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {

            UI_DisplaySettingsVM dc = this.DataContext as UI_DisplaySettingsVM;

            if (dc != null)
            {
                this.setPath(dc.HardwareTarget.DisplayResponse);
            }
        }
        /// <summary>
        /// Lets the user choose where the 3D LUT is written and stores that choice on the given
        /// display response.
        /// </summary>
        private void setPath(DisplayHardwareResponse Display)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = Bootstrapper.GetSpecialPath(CalMAN_Directories.LUT3D);
            // The filter comes from the selected cube format, so the dialog offers only that
            // format's files.
            dlg.Filter = Display.SelectedCubeFormat.FileSearchFilter;


            // ShowDialog returns a nullable bool; only an explicit true (OK) continues, so
            // cancelling leaves OutputPath3D unchanged.
            Nullable<bool> result = dlg.ShowDialog();
            if (result.HasValue &&    result.Value == true)
            {
                string format = Path.GetExtension(dlg.FileName).Replace(".", "");
                string LUT1D3D = Path.GetDirectoryName(dlg.FileName);
                string filename = Path.GetFileNameWithoutExtension(dlg.FileName);

                // Stores the folder and base name without the extension: choosing
                // C:\LUTs\room.cube stores C:\LUTs\room.
                Display.OutputPath3D = Path.Combine(LUT1D3D, filename);

            }
        }

        #endregion
        private void RetargetLUT_FromProfile(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).RetargetLUT_FromProfile();
        }

        private void OpenDisplayWallConfig(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UI_DisplaySettingsVM)
                (this.DataContext as UI_DisplaySettingsVM).MainAppContext.ShowWallConfigWindow();
        }
    }
}
