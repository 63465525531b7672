/*
 * Code-behind for the grayscale auto-calibration setup control. Its browse button takes the
 * GrayscaleAutoCalSettings from DataContext, ignores clicks when it is another type, and lets the
 * user pick the 1D output path for that display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for GrayscaleAutoCalSetup.xaml
    /// </summary>
    public partial class GrayscaleAutoCalSetup : UserControl
    {
        public GrayscaleAutoCalSetup()
        {
            InitializeComponent();
        }

        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.GrayscaleAutoCalSettings source = DataContext as CalMAN_Workflow.GrayscaleAutoCalSettings;
            if (source != null)
                SetPath(source.Display);
        }

        private void SetPath(DisplayHardwareResponse Display)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Bootstrapper.GetSpecialPath(CalMAN_Directories.CMS_Pro_HDMI_Log_Directory);
            // The filter comes from the display's selected 1D format, which must be non-null
            // before browsing.
            sfd.Filter = Display.Selected1DFormat.FileSearchFilter;
            bool? result = sfd.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string sAllExtension = System.IO.Path.GetExtension(sfd.FileName).Replace(".", "");
                string NoExtensionPath = System.IO.Path.GetDirectoryName(sfd.FileName);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(sfd.FileName);
                // Stored without extension, e.g. D:\Out\gray.csv becomes D:\Out\gray; nothing is
                // written when the dialog is cancelled.
                Display.OutputPath1D = System.IO.Path.Combine(NoExtensionPath, fileName);
            }
        }
    }
}
