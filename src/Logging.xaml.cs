using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The log window: shows the program's log (a LoggingWindow's LogText).
    /// </summary>
    public partial class Logging : UserControl
    {
        public Logging()
        {
            InitializeComponent();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            var window = DataContext as LoggingWindow;
            if (window != null)
            {
                window.Refresh();
            }
        }
    }
}
