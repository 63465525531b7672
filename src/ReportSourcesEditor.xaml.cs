/*
 * Dialog window for editing the report sources held by a ReportSourcesManager. The window binds to
 * itself, so XAML reaches the manager through SourcesManager, and each row button's DataContext is
 * the ReportSource it acts on. Handlers recover that source from the clicked button and pass add,
 * remove and browse actions to the manager or to the source's DataSourceProperty. ShowDialog is
 * hidden by a version that returns a Windows Forms DialogResult converted from WPF's nullable
 * result.
 */
namespace CalUI
{
    using CalAppPlatform;
    using CalMAN_Workflow;
    using System.Windows;
    using System.Windows.Controls;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for ReportSourcesEditor.xaml
    /// </summary>
    public partial class ReportSourcesEditor : Window, IReportSourcesEditor
    {
        public ReportSourcesManager SourcesManager { get; private set; }

        public ReportSourcesEditor(ReportSourcesManager sourcesManager)
        {
            // The owner is taken from the application's main window before the components load,
            // which ties the dialog to that window.
            this.Owner = Application.Current.MainWindow;
            this.SourcesManager = sourcesManager;
            this.InitializeComponent();

            // SourcesManager is assigned before DataContext is set, so bindings to it resolve
            // against a populated property.
            this.DataContext = this; 
        }

        /// <summary>
        /// OK only closes the window. Add, remove and browse act on the manager as soon as each
        /// button is pressed, so there is nothing left to apply here.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // If the manager reports CanRemoveSource as false, the click does nothing. Otherwise
            // the row's source is found through the button's DataContext.
            if (SourcesManager.CanRemoveSource)
                SourcesManager.RemoveReportSource((sender as Button).DataContext as ReportSource);
        }

        private void FileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // A click from a button whose DataContext is not a ReportSource is ignored. Otherwise
            // it opens the same PromptNewContext as DataSourceBrowse_Button_Click.
            ReportSource curSrc = (sender as Button).DataContext as ReportSource;
            if (curSrc != null)
                curSrc.DataSourceProp.PromptNewContext();
        }

        private void Add_ReportSource(object sender, RoutedEventArgs e)
        {
            this.SourcesManager.AddReportSource();
        }

        private void DataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            ReportSource curSrc = (sender as Button).DataContext as ReportSource;
            if (curSrc != null)
            {
                DataSourceProperty curProp = curSrc.DataSourceProp;
                if (curProp != null)
                {
                    curProp.PromptNewContext();
                }
            }
        }

        /// <summary>
        /// Uses the same lookup as the other browse handlers but asks the row's DataSourceProperty
        /// for a new layout instead of a new data context.
        /// </summary>
        private void LayoutDataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            ReportSource curSrc = (sender as Button).DataContext as ReportSource;
            if (curSrc != null)
            {
                DataSourceProperty curProp = curSrc.DataSourceProp;
                if (curProp != null)
                {
                    curProp.PromptNewLayout();
                }
            }
        }

        private void MultiDataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            ReportSource curSrc = (sender as Button).DataContext as ReportSource;
            if (curSrc != null)
            {
                DataSourceProperty curProp = curSrc.DataSourceProp;
                if (curProp != null)
                {
                    curProp.PromptMultiNewContext();
                }
            }
        }

        private void Edit_Datapoint_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Because of the new keyword, callers get a Forms.DialogResult only when they call through
        /// a ReportSourcesEditor reference; a call through a Window reference still runs the WPF
        /// version.
        /// </summary>
        public new Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }
    }
}
