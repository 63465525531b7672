/*
 * Dialog that lets the user pick a report workflow from the menu list, or a browsed file, and
 * loads it into the application context. The constructor builds the menu view model from the
 * context and preselects the entry matching the last-used workflow path. It raises change
 * notifications for MenuVM and LicensedFeatures, since their setters raise none. The load handler
 * resolves a path from the selection, checks that the file exists, then hands it to the context.
 * The browse handler only fills the path box, which the load handler reads when the browse entry
 * is selected.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using CalUI;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Forms;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for LoadReportTemplateWindow.xaml
	/// </summary>
	public partial class LoadReportTemplateWindow : System.Windows.Window, INotifyPropertyChanged
    {

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        public MainMenuControlVM MenuVM { get; private set; }
        public  LoadReportTemplateWindow(CalAppContext context)
        {
            
            this.Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
            // The context itself is the data context; LoadReportClick and WorkflowBrowse recover
            // it by casting DataContext back, so any other data context disables both.
            this.DataContext = context;
            if (context != null)
            {
                MenuVM = new MainMenuControlVM(context);

                // _SelectedWorkflow is still null on a fresh window, so this branch always runs
                // here.
                if (this.SelectedWorkflow == null)
                {
                    // Entries with a null Info are filtered out first so the path comparison
                    // cannot dereference null; if the stored last path matches the second entry,
                    // that entry is chosen.
                    WorkflowMenuItemInfo one = MenuVM.ReportMenuItems.Where(workflow => workflow.Info != null).FirstOrDefault(workflow => workflow.Info.Path == context.CurrentAppSettings.UI_Preferences.LastWorkflowPath);
                    if (one == null)
                    {
                        // Falls back to the first menu entry, or null if the list is empty.
                        one = MenuVM.ReportMenuItems.FirstOrDefault();
                    }
                    this.SelectedWorkflow = one;
                }
                OnPropertyChanged("MenuVM");
                this.LicensedFeatures = context.LicensedFeatures;
                OnPropertyChanged("LicensedFeatures");
            }
        }

        private void NewEditSessionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        public CalMAN_Workflow.ApplicationLicensing LicensedFeatures
        {
            get;
            private set;
        }

        WorkflowMenuItemInfo _SelectedWorkflow;

        public WorkflowMenuItemInfo SelectedWorkflow
        {
            get { return _SelectedWorkflow; }
            set
            {
                if (value != _SelectedWorkflow)
                {
                    _SelectedWorkflow = value;
                    OnPropertyChanged("SelectedWorkflow");
                }
            }
        }

        private void LoadReportClick(object sender, RoutedEventArgs e)
        {
            CalAppContext context = this.DataContext as CalAppContext;
            if (context != null)
            {
                // With no selection nothing is loaded, but the window still closes below.
                if (this.SelectedWorkflow != null)
                {
                    string path = "";
                    try
                    {
                        // The browse entry takes its path from the text box filled by
                        // WorkflowBrowse; other entries use their stored path.
                        if (SelectedWorkflow.IsBrowse)
                        {
                            path = this.browsePathBox.Text;
                        }
                        else
                        {
                            path = this.SelectedWorkflow.Info.Path;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure reading the path, such as a null Info, is logged and leaves
                        // an empty path, which the existence check then rejects.
                        AppLogger.WriteExceptionMessage(ex);
                        path = "";
                    }
                    // A missing file shows a message and returns early, keeping the window open so
                    // the user can choose again.
                    if (!File.Exists(path))
                    {
                        UI_IUserInteraction.ShowUserMessage(
                            Localizer.LOC("WORKFLOW_NOT_FOUND").Replace("{0}", path),
                            "", MessageBoxIcon.Asterisk);
                        return;
                    }
                    context.LoadReportFromFile(path);
                    
                }
            }
            // Reached after a successful load, and also when there is no context or no selection.
            this.Close();

        }


        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            CalAppContext context = this.DataContext as CalAppContext;
            if (context != null)
            {
                string fileName;
                // The text box changes only when the prompt reports success; a cancelled prompt
                // leaves the previous path.
                if (context.WFLoadSave.PromptLoadReportFileName(out fileName))
                {
                    this.browsePathBox.Text = fileName;
                }
            }
        }




        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
