/*
 * Provides the report file buttons: print, load, save, save raw and new each forward to the
 * CalAppContext held in CurrentAppContext. The constructor binds DataContext to that property, so
 * each handler reads the context back from DataContext and does nothing while it is null or of
 * another type. Hovering an icon shows its IconName value in the status text, and leaving clears
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ReportLoadSaveControl.xaml
    /// </summary>
    public partial class ReportLoadSaveControl : UserControl
    {
        /// <summary>
        /// This property has no change callback, so only the DataContext binding carries a new
        /// value to the handlers.
        /// </summary>
        public static readonly DependencyProperty CurrentAppContextProperty =
            DependencyProperty.Register("CurrentAppContext", typeof(CalAppContext), typeof(ReportLoadSaveControl));

        public CalAppContext CurrentAppContext
        {
            get { return (CalAppContext)GetValue(CurrentAppContextProperty); }
            set { SetValue(CurrentAppContextProperty, value); }
        }

        public ReportLoadSaveControl()
        {
            InitializeComponent();

            // With this control as the source, DataContext keeps following CurrentAppContext
            // whenever it is set later.
            var binding = new Binding("CurrentAppContext");
            binding.Source = this;
            SetBinding(ReportLoadSaveControl.DataContextProperty, binding);
        }

        private void Print_Report(object sender, RoutedEventArgs e)
        {
            var mainContext = DataContext as CalAppContext;
            if (mainContext != null)
            {
                mainContext.MakeReportRequest(ReportRequestType.NormalReport);
            }
        }

        private void Load_Report(object sender, RoutedEventArgs e)
        {
            var mainContext = DataContext as CalAppContext;
            if (mainContext != null)
            {
                mainContext.LoadReport();
            }
        }

        private void Save_Report(object sender, RoutedEventArgs e)
        {
            var mainContext = DataContext as CalAppContext;
            if (mainContext != null)
            {
                // Save_Report passes true and Save_Report_Raw passes false; SaveReport decides
                // what the flag means.
                mainContext.SaveReport(true);
            }
        }

        private void Save_Report_Raw(object sender, RoutedEventArgs e)
        {
            var mainContext = DataContext as CalAppContext;
            if (mainContext != null)
            {
                mainContext.SaveReport(false);
            }
        }

        private void New_Report(object sender, RoutedEventArgs e)
        {
            var mainContext = DataContext as CalAppContext;
            if (mainContext != null)
            {
                mainContext.StartNewReport();
            }
        }

        private void FileOpIcon_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is cast directly, so this handler expects to be attached only to Button
            // elements.
            var button = (Button)sender;
            var buttonText = (string)button.GetValue(ToolIcon.IconNameProperty);
            FileOperationStatus.Text = buttonText;
        }

        private void FileOpIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            FileOperationStatus.Text = "";
        }
    }
}
