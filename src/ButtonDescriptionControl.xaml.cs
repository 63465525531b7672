/*
 * Hosts a button description editor whose image button asks the bound ButtonVisualsDescription to
 * prompt for a new image.
 */
using System.Windows.Controls.DataVisualization.Charting;
using CalMAN_Workflow;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ButtonDescriptionControl.xaml
    /// </summary>
    public partial class ButtonDescriptionControl : UserControl
    {

        /// <summary>
        /// Main Constructor
        /// </summary>
        public ButtonDescriptionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clicked element's DataContext must be a ButtonVisualsDescription; any other sender
        /// or context makes the click do nothing.
        /// </summary>
        private void FindImage_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if (button != null)
            {
                ButtonVisualsDescription description = button.DataContext as ButtonVisualsDescription;
                if (description != null)
                {
                    description.PromptNewImage();
                }
            }
           
        }
    }
}
