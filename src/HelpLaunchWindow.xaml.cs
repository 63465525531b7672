using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Lists the help system's topics and opens the one chosen.
    /// </summary>
    public partial class HelpLaunchWindow : Window
    {
        public HelpLaunchWindow()
        {
            InitializeComponent();
            // This needs a main window; the help window then stays above it.
            Owner = Application.Current.MainWindow;
            TopicList.ItemsSource = CalAppContext.RoboHelp.Topics;
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var topic = TopicList.SelectedItem as HelpTopic;
            // With nothing selected, the click does nothing.
            if (topic != null)
            {
                CalAppContext.RoboHelp.OpenHelpTopic(topic.TopicID);
            }
        }
    }
}
