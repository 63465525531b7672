/*
 * Modal dialog that edits RetargetLUTSettings through binding and, on confirmation, runs the
 * display's LUT retargeting from a log on a BackgroundWorker, keeping the UI thread free. The
 * runBehind field doubles as a busy flag: a worker starts only when it is null, and the completion
 * handler clears it again. ShowDialog converts WPF's nullable result to a WinForms DialogResult.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;

using Microsoft.Win32;

using Cal.CalIO;

using CalMAN_Workflow;
using Cal;
using System.IO;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for RetargetLutFromLogWindow.xaml
    /// </summary>
    public partial class RetargetLutFromLogWindow : Window, ILutRetargetWindow
    {
        RetargetLUTSettings Settings;
        /// <summary>
        /// Non-null only while a retarget is running; clicks on the start button during that time
        /// are ignored.
        /// </summary>
        private BackgroundWorker runBehind;

        public RetargetLutFromLogWindow(RetargetLUTSettings settings)
        {
            this.Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
            Settings = settings;
            DataContext = settings;
        }

        public DialogResult ShowDialog()
        {
            var r = base.ShowDialog();
            return Util.Convert_WPF_ShowDiaglog(r);
        }

        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.InitialDirectory = Bootstrapper.GetSpecialPath(CalMAN_Directories.CMS_Pro_HDMI_Log_Directory);
            // Settings.Display.SelectedCubeFormat must be non-null; the chosen path is stored
            // without extension in OutputPath3D, e.g. C:\Luts\out.cube becomes C:\Luts\out.
            sfd.Filter = Settings.Display.SelectedCubeFormat.FileSearchFilter;
            bool? result = sfd.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string sAllExtension = System.IO.Path.GetExtension(sfd.FileName).Replace(".", "");
                string NoExtensionPath = System.IO.Path.GetDirectoryName(sfd.FileName);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(sfd.FileName);
                Settings.Display.OutputPath3D = System.IO.Path.Combine(NoExtensionPath, fileName);
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes the WPF ShowDialog return false before
            // conversion.
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (runBehind == null)
            {
                runBehind = new BackgroundWorker();
                runBehind.DoWork += runBehind_DoWork;
                runBehind.RunWorkerCompleted += runBehind_RunWorkerCompleted;
                // The worker is started from the UI thread, so RunWorkerCompleted is raised back
                // on it and may touch the window.
                runBehind.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Unhooks and clears the worker so a later click can start a fresh one, then closes the
        /// window. This runs whether DoWork finished or threw; if it threw, the error is shown and
        /// the window stays open.
        /// </summary>
        private void runBehind_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            runBehind.DoWork -= runBehind_DoWork;
            runBehind.RunWorkerCompleted -= runBehind_RunWorkerCompleted;
            runBehind.Dispose();
            runBehind = null;

            if (e.Error != null)
            {
                System.Windows.MessageBox.Show(this, e.Error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.Close();
        }

        private void runBehind_DoWork(object sender, DoWorkEventArgs e)
        {
                // Runs off the UI thread; an exception thrown here arrives as e.Error in the
                // completion handler instead of escaping.
                Settings.Display.RetargetLUT_FromLog(Settings.DisplayInfo, Settings.Options);
        }
    }
}
