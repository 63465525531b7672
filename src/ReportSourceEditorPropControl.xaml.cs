/*
 * Edits a ReportSourceEditorProperty through two actions: opening the view model's sources editor,
 * and choosing reports for the current workflow. The report action works through the main window,
 * cast to Window1, for both its data context and its app context. It fills the workflow's
 * LicensedReportsAvailablity list with any licensed reports it lacks, then shows a ReportSelector
 * dialog modally. After the dialog closes, it forces the available reports to refresh.
 */
using CalMAN_Workflow;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ReportSourceEditorPropControl.xaml
    /// </summary>
    public partial class ReportSourceEditorPropControl : UserControl, IPropertyControl
    {
        public ReportSourceEditorPropControl()
        {
            InitializeComponent();
        }

        public Type ViewModelType
        {
            get
            {
                return typeof(ReportSourceEditorProperty);
            }
        }

        /// <summary>
        /// Delegates entirely to the view model and is skipped when the data context is not a
        /// ReportSourceEditorProperty.
        /// </summary>
        private void EditSources(object sender, RoutedEventArgs e)
        {
            ReportSourceEditorProperty vm = this.DataContext as ReportSourceEditorProperty;
            if(vm!=null)
            {
                vm.ShowSourcesEditor();
            }
        }
        /// <summary>
        /// The order matters: the report list is completed before the modal dialog opens, and the
        /// refresh runs only after it closes.
        /// </summary>
        private void EditReportsForWorkflow(object sender, RoutedEventArgs e)
        {
            ReportSelector reportSelectorForm = new ReportSelector();
            // The dialog is given the main window's data context, not this control's.
            reportSelectorForm.DataContext= ((Window1)(System.Windows.Application.Current.MainWindow)).DataContext; ;
            LoadReportList();
            reportSelectorForm.ShowDialog();
            //necessary to get the currently reoverall availablereports in the observable collection to match actual result (because the datacontext of reportselectlist window does not match that of window1/mainvndow)
            ((Window1)(System.Windows.Application.Current.MainWindow)).MainWindowVM.CurrentAppContext.AvailableReports.ForceAvailableReportsUpdate();
        }

        /// <summary>
        /// Nothing is added when the workflow's list is null. New entries start with IsAvailable
        /// false, and reports already listed keep their entries; e.g. with licensed A and B and the
        /// list holding A, only B is added, as unavailable.
        /// </summary>
        private void LoadReportList()
        {
            if (((Window1)(System.Windows.Application.Current.MainWindow)).MainWindowVM.CurrentAppContext.CurrentWorkflow.LicensedReportsAvailablity != null)
            {
                foreach (WorkflowInfo eachReportEntry in ((Window1)(System.Windows.Application.Current.MainWindow)).MainWindowVM.CurrentAppContext.AvailableReports.LicensedList)
                {
                    Workflow.AvailableReport report = new Workflow.AvailableReport();
                    report.Name = eachReportEntry.Name;
                    report.IsAvailable = false;
                    // Entries are matched by Name, and a zero count means the report has no entry
                    // yet.
                    if (((Window1)(System.Windows.Application.Current.MainWindow)).MainWindowVM.CurrentAppContext.CurrentWorkflow.LicensedReportsAvailablity.Where(p => p.Name==report.Name).ToList().Count== 0)
                    {
                        ((Window1)(System.Windows.Application.Current.MainWindow)).MainWindowVM.CurrentAppContext.CurrentWorkflow.LicensedReportsAvailablity.Add(report);
                    }
                }
            }
        }
    }
}
