/*
 * A window that creates a LevelsEditorVM from the given Bootstrapper, makes it the DataContext and
 * passes the add, save and remove button clicks to it.
 */
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using Cal.CalIO;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LevelsEditor.xaml
    /// </summary>
    public partial class LevelsEditorAppWindow : Window
    {
        LevelsEditorVM mainVM;
        public LevelsEditorAppWindow(Bootstrapper loader)
        {
            InitializeComponent();
            // The view model is built before the DataContext is set and stays the same for the
            // window's life, so each handler works on this one instance.
            mainVM = new LevelsEditorVM(loader);
            this.DataContext = mainVM;
        }
        private void AddLevelsClick(object sender, RoutedEventArgs e)
        { 
            mainVM.AddNewLevelsFamily();               
        }
        private void SaveCurrentLevel(object sender, RoutedEventArgs e)
        {
            mainVM.SaveLevelsFamily();
        }
        private void RemoveCurrentLevel(object sender, RoutedEventArgs e)
        {
            mainVM.RemoveCurrentLevel();
        }
    }
}
