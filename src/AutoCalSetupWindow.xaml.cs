/*
 * Modal WPF dialog that edits a MasterAutoCalSetting through data binding and reports the user's
 * choice as a WinForms DialogResult. Because the settings object is the DataContext, edits land on
 * it directly. OK sets DialogResult true and Cancel sets it false before closing, and ShowDialog
 * converts the nullable WPF result.
 */
using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for AutoCalSetupWindow.xaml
    /// </summary>
    public partial class AutoCalSetupWindow : Window, IAutoCalSetupWindow
    {
        public MasterAutoCalSetting AutoCalSettings { get; private set; }

        public AutoCalSetupWindow(MasterAutoCalSetting autoCalSettings)
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            AutoCalSettings = autoCalSettings;
            DataContext = AutoCalSettings;
        }
        
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            var r = base.ShowDialog();
            return Util.Convert_WPF_ShowDiaglog(r);
        }
        
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
