using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for PromptTitleConfirm.xaml
    /// </summary>
    public partial class PromptTitleConfirm : Window, IPromptTitleConfirm
    {
        /// <summary>
        /// Creates a new title prompting window
        /// </summary>
        public PromptTitleConfirm()
        {
            InitializeComponent();
            // Owned by the main window so the dialog stays above it.
            this.Owner = Application.Current.MainWindow;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the prompt in winforms
        /// </summary>
        /// <returns></returns>
        public new System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }

        /// <summary>
        /// The explicit interface member passes straight through to the window's own DataContext.
        /// </summary>
        object IPromptTitleConfirm.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
