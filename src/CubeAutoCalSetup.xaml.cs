/*
 * Code-behind for the cube auto-calibration setup control, whose handlers act on a
 * CalMAN_Workflow.CubeAutoCalSetup taken from DataContext and do nothing when it is another type.
 * Browse buttons open save dialogs and store the chosen path, without its extension, on the
 * workflow or display object. The patchset import validates a CSV through the workflow, copies it
 * into a Patchsets folder beside the user settings file, then refreshes the available calibration
 * types. Changing the calibration type shows the points-count panel only for certain Standard cube
 * types.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;

using Microsoft.Win32;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Cal;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CubeAutoCalSetup.xaml
    /// </summary>
    public partial class CubeAutoCalSetup : UserControl
    {
        public CubeAutoCalSetup()
        {
            InitializeComponent();
        }

        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CubeAutoCalSetup source = DataContext as CalMAN_Workflow.CubeAutoCalSetup;
            if (source != null)
                setPath(source.Display);
        }

        private void ImportPatchsetBrowse(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CubeAutoCalSetup source = DataContext as CalMAN_Workflow.CubeAutoCalSetup;
            if (source == null)
                return;

            // This Patchsets folder beside the user settings file is both the dialog's starting
            // folder and the copy target.
            string patchsetDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Bootstrapper.Instance.ConfigManager.UsersFileInfo.SettingsFilePath), "Patchsets");
            OpenFileDialog ofd = new OpenFileDialog { 
                InitialDirectory = patchsetDirectory,
                Filter = Localizer.LOC("CSV_FILTER_PATCHSET")};
            // GetValueOrDefault treats a null dialog result as a cancel; the file must also still
            // exist.
            if (ofd.ShowDialog().GetValueOrDefault() && File.Exists(ofd.FileName))
            {
                // A file picked from inside the Patchsets folder itself is refused with a message
                // instead of being imported; the comparison ignores case.
                if (System.IO.Path.GetDirectoryName(ofd.FileName).Equals(patchsetDirectory, StringComparison.OrdinalIgnoreCase))
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PATCHSET_IMPORT_INVALID_DIR"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                else if (source.SetValidateMDFF(true) && source.GenerateMDFF(ofd.FileName))
                {
                    // Copy to the Patchsets subdirectory so the file persists for the next loading
                    if (!Directory.Exists(patchsetDirectory))
                    {
                        Directory.CreateDirectory(patchsetDirectory);
                    }
                    // Reached only when SetValidateMDFF(true) and then GenerateMDFF both return
                    // true; short-circuiting skips generation if validation setup fails. A
                    // same-named patchset already in the folder is overwritten.
                    File.Copy(ofd.FileName, System.IO.Path.Combine(patchsetDirectory, System.IO.Path.GetFileName(ofd.FileName)), true);
                }
                else
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("PATCHSET_IMPORT_FAIL").Replace("{0}", ofd.FileName), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            // Called even when the dialog was cancelled or the import failed.
            source.AvailableCubeCalTypes_ForceRefresh();
        }

        private void setPath(DisplayHardwareResponse Display)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Bootstrapper.GetSpecialPath(CalMAN_Directories.CMS_Pro_HDMI_Log_Directory);
            // The filter comes from the display's selected cube format, so SelectedCubeFormat must
            // be non-null before browsing.
            sfd.Filter = Display.SelectedCubeFormat.FileSearchFilter;
            bool? result = sfd.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string sAllExtension = System.IO.Path.GetExtension(sfd.FileName).Replace(".", "");
                string NoExtensionPath = System.IO.Path.GetDirectoryName(sfd.FileName);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(sfd.FileName);
                // The extension is dropped, e.g. C:\Logs\panel.cube is stored as C:\Logs\panel.
                Display.OutputPath3D = System.IO.Path.Combine(NoExtensionPath, fileName);
            }
        }

        void OptimizeDelay(Object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CubeAutoCalSetup source = DataContext as CalMAN_Workflow.CubeAutoCalSetup;
            if (source != null)
                source.RunPatternOptimization();
        }

        private void ProfileBrowse(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CubeAutoCalSetup source = DataContext as CalMAN_Workflow.CubeAutoCalSetup;
            if (source != null)
                setProfilePath(source);
        }

        /// <summary>
        /// Same extension stripping as setPath, but it starts in the AutoCal logs folder, uses the
        /// localized log filter and writes ProfilePath.
        /// </summary>
        private void setProfilePath(CalMAN_Workflow.CubeAutoCalSetup cubeSetup)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Bootstrapper.GetSpecialPath(CalMAN_Directories.AutoCal_Logs_Directory);
            sfd.Filter = Localizer.LOC("AUTOCAL_LOG_FILTER");
            bool? result = sfd.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string sAllExtension = System.IO.Path.GetExtension(sfd.FileName).Replace(".", "");
                string NoExtensionPath = System.IO.Path.GetDirectoryName(sfd.FileName);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(sfd.FileName);
                cubeSetup.ProfilePath = System.IO.Path.Combine(NoExtensionPath, fileName);
            }
        }

        /// <summary>
        /// Shows PointsCountStackPanel only when the selection is a string naming one of six
        /// Standard cube types. A non-string, blank or unparsable selection leaves visibility
        /// unchanged.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }
            string text = comboBox.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            CubeCalibrationTypes cubeCalibrationTypes = CubeCalibrationTypes.Standard;
            // This Enum.TryParse overload is case-sensitive, so text must match an enum name
            // exactly.
            if (!Enum.TryParse(text, out cubeCalibrationTypes))
            {
                return;
            }
            switch (cubeCalibrationTypes)
            {
                case CubeCalibrationTypes.Standard65:
                case CubeCalibrationTypes.Standard17:
                case CubeCalibrationTypes.Standard33:
                case CubeCalibrationTypes.Standard65_2:
                case CubeCalibrationTypes.Standard65_3:
                case CubeCalibrationTypes.Standard65_4:
                    PointsCountStackPanel.Visibility = Visibility.Visible;
                    break;
                // Every other parsed type, including plain Standard, hides the panel.
                default:
                    PointsCountStackPanel.Visibility = Visibility.Collapsed;
                    break;
            }
        }
    }
}
