/*
 * Code-behind for the main menu: click handlers forward to the CalAppContext held in the
 * CurrentAppContext dependency property, and setting that property builds a MainMenuControlVM as
 * the DataContext. Picking a specific workflow first asks whether to save when the workflow or its
 * data is dirty. The answer passes between handlers through the CancelRan and SuppressNo fields.
 * When the context is a Window1VM, handlers also set its WorkFlowName or switch it into report
 * mode. Print clicks are raised as the PrintRequest event so the host window can handle them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for MainMenuControl.xaml
    /// </summary>
    public partial class MainMenuControl : UserControl
    {
        /// <summary>
        /// The metadata gives no default, so the property starts null; the workflow handlers check
        /// for that, but most others call through it directly.
        /// </summary>
        public static DependencyProperty CurrentAppContextProperty = DependencyProperty.Register("CurrentAppContext",
            typeof(CalAppContext), typeof(MainMenuControl),
            new PropertyMetadata(SetupAppContext));


        /// <summary>
        /// Replaced each time a non-null context is set; setting null leaves the previous VM and
        /// DataContext in place.
        /// </summary>
        MainMenuControlVM menuVM;

        public CalAppContext CurrentAppContext
        {
            get { return (CalAppContext)GetValue(CurrentAppContextProperty); }
            set { SetValue(CurrentAppContextProperty, value); }
        }

        /// <summary>
        /// Runs on every change of CurrentAppContext; a new context gets a fresh VM rather than
        /// updating the old one.
        /// </summary>
        static void SetupAppContext(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MainMenuControl c = obj as MainMenuControl;
            if (c != null)
            {
                CalAppContext context = e.NewValue as CalAppContext;
                if (context != null)
                {
                    c.menuVM = new MainMenuControlVM(context);
                    c.DataContext = c.menuVM; //this control does the processing, so we set the VM to the data context
                }
            }
        }

        public MainMenuControl()
        {
            InitializeComponent();
        }

        private void SaveAsWorkflowWithData_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            CurrentAppContext.SaveAsWorkflowWithData();
        }


        private void LoadWorkflow_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            // A No answer from InvokeMsg reaches here as SuppressNo true; it is passed on to the
            // two-argument overload once and then cleared, so later loads use the plain call.
            if (SuppressNo == true)
            {
                CurrentAppContext.PromptLoadWorkflow(false, SuppressNo);
                SuppressNo = false;
            }
            else CurrentAppContext.PromptLoadWorkflow(false);

            // The name is set once the prompt returns; PromptLoadWorkflow gives back no result to
            // check. Contexts that are not a Window1VM keep their name.
            if (CurrentAppContext is Window1VM) (CurrentAppContext as Window1VM).WorkFlowName = "disk";

        }

        private void LoadWorkflowWithData_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            // Passes true where LoadWorkflow_Click passes false; that flag is the only difference
            // between the two menu loads.
            CurrentAppContext.PromptLoadWorkflow(true);
        }

        private void NewWorkflow_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            CurrentAppContext.StartNewWorkFlow(null);
        }

        private void SaveWorkflow_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            // SaveWorkflow(true) here and SaveWorkflow(false) in SaveUnencrypted_Click are the
            // only difference between the two saves; both then mark the name "disk".
            CurrentAppContext.SaveWorkflow(true);
            if (CurrentAppContext is Window1VM) (CurrentAppContext as Window1VM).WorkFlowName = "disk";
        }

        private void SaveUnencrypted_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null) return;
            CurrentAppContext.SaveWorkflow(false);
            if (CurrentAppContext is Window1VM) (CurrentAppContext as Window1VM).WorkFlowName = "disk";
        }

        /// <summary>
        /// Raised with the original click arguments by both PrintDocument_Click and Print_Click.
        /// </summary>
        public event RoutedEventHandler PrintRequest;
        private void PrintDocument_Click(object sender, RoutedEventArgs e)
        {
            OnPrintRequested(e); //this will get handled by the main app
        }

        private void OnPrintRequested(RoutedEventArgs clickArgs)
        {
            // With no subscriber the click does nothing.
            if (PrintRequest != null)
            {
                PrintRequest(this, clickArgs);
            }
        }

        /// <summary>
        /// CancelRan records a Cancel answer so the prompt is not shown again while
        /// the same load request is still being handled.
        /// </summary>
        bool CancelRan = false; 
        /// <summary>
        /// Asks whether to save before a load. With the cancel flag set no prompt is shown and
        /// the result stays Abort, so nothing is saved and loading goes on.
        /// </summary>
        private System.Windows.Forms.DialogResult InvokeMsg(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.DialogResult Result = System.Windows.Forms.DialogResult.Abort;
            if (CancelRan == false) 
            { 
                Result = UI_IUserInteraction.GetUserResponse(Localizer.LOC("CLOSING_SAVE_DATA"),
                    Localizer.LOC("CLOSING_SAVE_HEADER"),
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            // Yes saves the workflow with data through the same handler as that menu item, then
            // saves the active calibration with false.
            if (Result == System.Windows.Forms.DialogResult.Yes)
            {
                SaveAsWorkflowWithData_Click(sender, e);
                CurrentAppContext.SaveActiveCal(false);
            }
            else if (Result == System.Windows.Forms.DialogResult.No)
            {
                // No saves nothing; the flag lets a following browse load pass the answer on to
                // PromptLoadWorkflow.
                SuppressNo = true;
            }
            else if (Result == System.Windows.Forms.DialogResult.Cancel)
            {
                CancelRan = true;

                return System.Windows.Forms.DialogResult.Cancel;
            }
            return Result;
        }

        private void LoadWorkflowSpecific_Click(object sender, RoutedEventArgs e)
        {
            // Click bubbles up through parent menu items, so this keeps a parent from handling a
            // nested item's click a second time.
            if (sender != e.OriginalSource) return;

            //update the IsChecked property
            var mi = sender as MenuItem;
            if(mi != null)
            {
                // Only a multi-binding on IsChecked is refreshed; items with a single binding or
                // none are left alone.
                var bindExpr = BindingOperations.GetMultiBindingExpression(mi, MenuItem.IsCheckedProperty);
                if(bindExpr != null)
                {
                    bindExpr.UpdateTarget(); //this makes the binding converter run
                }
            }            

            // Only non-browse entries prompt here; the browse entry prompts in its own branch
            // below, so the user sees one prompt per pick.
            if (CurrentAppContext.CurrentWorkflow.IsWorkflowDirty() ||
                CurrentAppContext.CurrentWorkflow.IsDataDirty)
            {
                if(!((sender as MenuItem).DataContext as WorkflowMenuItemInfo).IsBrowse)
                {
                    System.Windows.Forms.DialogResult result = InvokeMsg(sender, e);
                    if(result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        // After Cancel, the flag is reset, so the next InvokeMsg call shows the
                        // prompt again.
                        CancelRan = false;
                        return;
                    }
                    // Cleared after Yes, No or a suppressed prompt, so a No given for a direct
                    // pick does not carry over into a later browse load.
                    SuppressNo = false;
                }
            }
            var mi2 = sender as MenuItem;
            if (mi2 != null)
            {
                var wf = mi2.DataContext as WorkflowMenuItemInfo;
                if (wf != null)
                {
                    // Browse entry: prompt if dirty, then hand over to LoadWorkflow_Click, which
                    // uses up SuppressNo. For example, a No answer sets it true, the load call
                    // gets (false, true), and the flag is then cleared.
                    if (wf.IsBrowse)
                    {
                        if (CurrentAppContext.CurrentWorkflow.IsWorkflowDirty() ||
                            CurrentAppContext.CurrentWorkflow.IsDataDirty)
                        {
                            System.Windows.Forms.DialogResult Result = InvokeMsg(sender, e);
                            if (System.Windows.Forms.DialogResult.Cancel == Result)
                            {
                                CancelRan = false;
                                return;
                            }
                        }
                        LoadWorkflow_Click(sender, e);
                        return;
                    }
                    // An entry with neither browse nor Info does nothing.
                    if (wf.Info != null)
                    {
                        CurrentAppContext.LoadWorkFlowFromInfo(wf.Info);
                        if (CurrentAppContext is Window1VM)
                        {
                            string categoryName = wf.Info.WorkflowCategory;
                            string wfName = wf.Name;
                            // A category "A" and workflow name "B" give the displayed name "A/B".
                            string completeName = categoryName + "/" + wfName;
                            (CurrentAppContext as Window1VM).WorkFlowName = completeName;
                        }
                    }
                }
            }
        }

        private void LoadReportSpecific_Click(object sender, RoutedEventArgs e)
        {
            // Same filter as LoadWorkflowSpecific_Click, so a nested item's click is handled once.
            if (sender != e.OriginalSource) return;

            var mi = sender as MenuItem;
            if (mi != null)
            {
                var bindExpr = BindingOperations.GetMultiBindingExpression(mi, MenuItem.IsCheckedProperty);
                if (bindExpr != null)
                {
                    bindExpr.UpdateTarget(); //this makes the binding converter run
                }
            }
            var mi2 = sender as MenuItem;
            if(mi2 != null)
            {
                WorkflowMenuItemInfo wf = mi2.DataContext as WorkflowMenuItemInfo;
                // Browse goes through the file dialog; a listed report is reloaded only when its
                // path differs from the open report's original path, so picking the open report
                // just switches to report mode.
                if (wf.IsBrowse)
                {
                    Load_Report(sender, e);
                }
                else if (wf.Info != null)
                {
                    //look for same path
                    if (wf.Info.Path != CurrentAppContext.CurrentReport.OriginalWorkflowBaseFullPath)
                        CurrentAppContext.LoadReportFromFile(wf.Info.Path, WorkflowSaveRestoreTypes.None);

                    (CurrentAppContext as Window1VM).CurrentWindowMode = WindowDisplayModes.ReportMode;
                }
                // Runs after every branch, including the browse path and an entry with no Info.
                CurrentAppContext.CurrentWorkflow.ReportsManager.ImportData();
            }
        }

        private void NewWorkflowData_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Load_Report(object sender, RoutedEventArgs e)
        {
            // LoadReport returns whether a file was chosen; report mode stays unchanged otherwise.
            bool bFileChoosen = CurrentAppContext.LoadReport();
            if(bFileChoosen == true)
            {
                (CurrentAppContext as Window1VM).CurrentWindowMode = WindowDisplayModes.ReportMode; //shows the report if load was succesfull
            }
        }

        private void Save_Report(object sender, RoutedEventArgs e)
        {
            // Passes true where Save_Report_Raw passes false, as with the workflow saves.
            CurrentAppContext.SaveReport(true);
        }

        private void Save_Report_Raw(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.SaveReport(false);
        }

        private void New_Report(object sender, RoutedEventArgs e)
        {
            // The view switches to report mode right after the new report starts.
            CurrentAppContext.StartNewReport();
            (CurrentAppContext as Window1VM).CurrentWindowMode = WindowDisplayModes.ReportMode;
        }

        private void MeterProfile_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowMeterProfiler();
        }

        private void GamutTarget_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowGamutTargetEditor();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowAboutWindow();
        }

        private void ShowHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpLaunchWindow wind = new HelpLaunchWindow();
            // ShowDialog blocks this handler until the help window closes.
            wind.ShowDialog();
        }

        private void IR_Code_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowDiscIR_Editor();
        }

        private void Levels_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowLevelsEditor();
        }

        private void Logging_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowLogging();
        }

        private void Licensing_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowLicensing();
        }

        private void Preferences_Click(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowPreferences();
        }


        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closes the application's main window rather than a window owning this control.
            Application.Current.MainWindow.Close();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            OnPrintRequested(e);
        }


        private void ShowCalibrationDB_Window(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowStartCalibration();
        }

        private void ShowCalibrationDB_Window_Save(object sender, RoutedEventArgs e)
        {
            // Passes true, while InvokeMsg's Yes answer calls SaveActiveCal with false.
            CurrentAppContext.SaveActiveCal(true);
        }

        private void ShowCalibrationDB_Window_SaveAs(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.EditNewCalibration();
        }



        private void ShowCalibrationDB_Window_Edit(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.EditCalibration();
        }

        private void ShowCalibrationDB_Window_Find(object sender, RoutedEventArgs e)
        {
            CurrentAppContext.ShowFindCalibration();
        }

        /// <summary>
        /// Set by InvokeMsg on a No answer; used up by the browse entry's LoadWorkflow_Click and
        /// cleared after any other pick.
        /// </summary>
        bool SuppressNo = false;

        private void Current_Report(object sender, RoutedEventArgs e)
        {
            // Only switches the view; no report is loaded or imported.
            if (CurrentAppContext is Window1VM) (CurrentAppContext as Window1VM).CurrentWindowMode = WindowDisplayModes.ReportMode;
        }
    }
}
