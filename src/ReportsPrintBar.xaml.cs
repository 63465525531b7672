/*
 * Toolbar for the reports view. Its handlers read the view model from DataContext and pass on
 * print, PDF export, data import, help and property-panel requests, along with workflow switching
 * and the return to the designer. Most handlers cast DataContext to CalAppContext and do nothing
 * when that cast fails, but Goto_Workflow casts it to Window1VM instead. AvailableReports is a
 * dependency property holding a read-only collection of report sources, and its change callback is
 * routed to an instance method.
 */
namespace CalUI
{
    using CalAppPlatform;
    using CalMAN_Workflow;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ReportsPrintBar.xaml
    /// </summary>
    public partial class ReportsPrintBar : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so every new collection assigned here reaches
        /// UpdateSeletedItem on the owning instance.
        /// </summary>
        public static readonly DependencyProperty AvailableReportsProperty = DependencyProperty.Register("AvailableReports", typeof(ReadOnlyObservableCollection<ReportSource>), typeof(ReportsPrintBar), new PropertyMetadata(new PropertyChangedCallback(UpdateSelectedItemCallback)));

        public ReportsPrintBar()
        {
            this.InitializeComponent();
        }

        public ReadOnlyObservableCollection<ReportSource> AvailableReports
        {
            get
            {
                return (ReadOnlyObservableCollection<ReportSource>)base.GetValue(AvailableReportsProperty);
            }
            set
            {
                base.SetValue(AvailableReportsProperty, value);
            }
        }

        /// <summary>
        /// The dependency property system needs a static callback, so this one casts the sender
        /// back to the bar and calls the instance method.
        /// </summary>
        private static void UpdateSelectedItemCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ReportsPrintBar).UpdateSeletedItem(e);
        }

        private void UpdateSeletedItem(DependencyPropertyChangedEventArgs e)
        {
        }

        private void Pull_Report_Data(object sender, RoutedEventArgs e)
        {
            // A wait cursor is shown over the bar while ImportData runs, and the arrow is restored
            // when that call returns.
            base.Cursor = Cursors.Wait;
            CalAppContext dataContext = base.DataContext as CalAppContext;
            if (dataContext != null)
            {
                dataContext.CurrentWorkflow.ReportsManager.ImportData();
            }
            base.Cursor = Cursors.Arrow;
        }

        private void Save_As_PDF(object sender, RoutedEventArgs e)
        {
            CalAppContext dataContext = base.DataContext as CalAppContext;
            if (dataContext != null)
            {
                dataContext.MakeReportRequest(ReportRequestType.SaveToPDF);
            }
        }

        private void HelpMenuClick(object sender, RoutedEventArgs e)
        {
            CalAppContext dataContext = base.DataContext as CalAppContext;
            if (dataContext != null)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                {
                    // If the clicked element's own DataContext implements IActivate, it becomes
                    // the active element before the help panel opens. Otherwise the panel opens
                    // for whatever element was already active.
                    IActivate dataContext2 = element.DataContext as IActivate;
                    if (dataContext2 != null)
                    {
                        dataContext.ActiveElement = dataContext2;
                    }
                }
                dataContext.MakeChildWindowRequest(ChildWindow.HelpPanel, ChildWindowRequestType.Open);
            }
        }

        private void PropertiesMenuClick(object sender, RoutedEventArgs e)
        {
            CalAppContext dataContext = base.DataContext as CalAppContext;
            if (dataContext != null)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                {
                    // Follows the same steps as HelpMenuClick but opens the property panel
                    // instead.
                    IActivate dataContext2 = element.DataContext as IActivate;
                    if (dataContext2 != null)
                    {
                        dataContext.ActiveElement = dataContext2;
                    }
                }
                dataContext.MakeChildWindowRequest(ChildWindow.PropertyPanel, ChildWindowRequestType.Open);
            }
        }

        private void Print_Report(object sender, RoutedEventArgs e)
        {
            CalAppContext dataContext = base.DataContext as CalAppContext;
            if (dataContext != null)
            {
                dataContext.MakeReportRequest(ReportRequestType.Print);
            }
        }

        private void Goto_Workflow(object sender, RoutedEventArgs e)
        {
            string text = "Do you want to save changes?";
            Window1VM dataContext = this.DataContext as Window1VM;
            // The save prompt appears only when the current report used design mode in this
            // session. A Yes answer saves before the report is replaced.
            if (dataContext.CurrentReport.SessionUsedDesignMode && UI_IUserInteraction.GetUserResponse(text, string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes)
            {
                dataContext.SaveReport(true);
            }
            if (dataContext != null)
            {
                var window = Util.FindParent<Window1>(this);
                // Every ReportPage among the main window's report page items gets UnhookToggle set
                // before a new report is started.
                foreach (object obj in window.ReportPagesItemsControl.Items)
                {
                    ReportPage reportPage = obj as ReportPage;
                    if (reportPage != null)
                    {
                        reportPage.UnhookToggle = true;
                    }
                }
                // Starts a new report, then starts the restore queue of whatever CurrentReport
                // refers to after that call, and finally switches the window to designer mode.
                dataContext.StartNewReport();
                dataContext.CurrentReport.RestoreQueue.StartQueue();
                dataContext.CurrentWindowMode = WindowDisplayModes.Designer;
            }
        }

        private void workflowSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalAppContext dataContext = base.DataContext as CalAppContext;

            if (dataContext != null)
            {
                // The event source is used rather than the sender. SelectionChanged bubbles, so a
                // change that comes from anything other than a ComboBox is ignored.
                ComboBox curSelector = e.Source as ComboBox;
                if (curSelector != null)
                {
                    WorkflowInfo curInfo = curSelector.SelectedItem as WorkflowInfo;
                    // The report is reloaded only when the chosen workflow's Path differs from the
                    // current report's OriginalWorkflowBaseFullPath, so selecting the workflow
                    // that is already loaded does not reload it.
                    if (curInfo != null && dataContext.CurrentReport.OriginalWorkflowBaseFullPath != curInfo.Path)
                    {
                        dataContext.LoadReportFromFile(curInfo.Path);
                    }
                }
            }
        }
    }
}
