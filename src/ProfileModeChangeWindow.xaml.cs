/*
 * Asks whether to create a new profile, reset, or cancel, and records the choice in PromptResult;
 * each button sets the result and closes the window. PromptResult starts as Cancel, so closing the
 * window any other way reports Cancel.
 */
using CalMAN_Workflow;
using System.Windows;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ProfileModeChangeWindow.xaml
    /// </summary>
    public partial class ProfileModeChangeWindow : Window, IProfileModeChangePrompt
    {
        #region IProfileModeChangePrompt Members

        public ProfileModeChangePromptResult PromptResult { get; private set; }

        #endregion IProfileModeChangePrompt Members

        public ProfileModeChangeWindow()
        {
            this.Owner = Application.Current.MainWindow;
            this.PromptResult = ProfileModeChangePromptResult.Cancel;
            InitializeComponent();
        }

        private void New_Prof_Click(object sender, RoutedEventArgs e)
        {
            this.PromptResult = ProfileModeChangePromptResult.NewProfile;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.PromptResult = ProfileModeChangePromptResult.Cancel;
            this.Close();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            this.PromptResult = ProfileModeChangePromptResult.Reset;
            this.Close();
        }

        /// <summary>
        /// Hides Window.ShowDialog with new, so calls made through a Window reference bypass it.
        /// The WPF result is converted by Util.Convert_WPF_ShowDiaglog, and since no button sets
        /// DialogResult, the choice is read from PromptResult.
        /// </summary>
        public new System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }


    }
}
