using CalMAN_Workflow;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace CalUI
{
    public partial class ReportImportWindow : Window, INotifyPropertyChanged, IReportImportWindow
    {
        private bool _ImportReport;
        private List<XML_Layout> _Reports;
        private XML_Layout _SelectedReport;

        /// <summary>
        /// Creates a new report importing window.
        /// </summary>
        public ReportImportWindow()
        {
            InitializeComponent();
            // Owned by the main window, while still getting its own taskbar entry.
            this.Owner = Application.Current.MainWindow;
            ShowInTaskbar = true;
            // Importing the report is the default choice over importing its workflow.
            ImportReport = true;
            // The window binds to itself, so the XAML binds directly to ImportReport, Reports and
            // SelectedReport.
            DataContext = this;

        }

        /// <summary>
        /// Returns true if this window should import the report, returns false if it should import the workflow coincident with the report.
        /// </summary>
        public bool ImportReport 
        {
            get { return _ImportReport; }
            set
            {
                // The change event is raised only when the value differs.
                if (_ImportReport != value)
                {
                    _ImportReport = value;
                    OnPropertyChanged("ImportReport");
                }
            }
        }

        /// <summary>
        /// Returns reports available to choose from.
        /// </summary>
        public List<XML_Layout> Reports 
        { 
            get { return _Reports; }
            set 
            { 
                // The check compares references, so changing the contents of the same list raises
                // no change event.
                if (_Reports != value)
                {
                    _Reports = value;
                   OnPropertyChanged("Reports"); 
                }
            }
        }

        /// <summary>
        /// Returns the report that the user selected.
        /// </summary>
        public XML_Layout SelectedReport 
        { 
            get { return _SelectedReport; }
            set 
            { 
                if (_SelectedReport != value)
                {
                    _SelectedReport = value;
                    OnPropertyChanged("SelectedReport");
                }
            }
        }

        /// <summary>
        /// Implement INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Shows the Report import window
        /// </summary>
        /// <returns></returns>
        public new System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        } 
    }
}
