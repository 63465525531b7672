using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for DiscIR_AppWindow.xaml
    /// </summary>
    public partial class DiscIR_AppWindow : Window
    {

        /// <summary>
        /// Owner is set after InitializeComponent so the popup is tied to the main window for
        /// stacking and minimising.
        /// </summary>
        public DiscIR_AppWindow()
        {
            InitializeComponent();

            //Set the Owner object to the Main Window upon load through the 
            // Application.current object


            this.Owner = Application.Current.MainWindow;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
