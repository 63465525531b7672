/*
 * Code-behind for a property editor that names FileSelectorProperty as the view model it edits, so
 * a host can bind that view model as its DataContext; its path button asks the view model to
 * prompt for a new file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for FileSelectorPropControl.xaml
    /// </summary>
    public partial class FileSelectorPropControl : UserControl, IPropertyControl
    {
        public FileSelectorPropControl()
        {
            InitializeComponent();
        }

        private void Path_Click(object sender, RoutedEventArgs e)
        {
            // Until a matching view model is assigned, DataContext is null or another type, and
            // the click does nothing.
            FileSelectorProperty prop = this.DataContext as FileSelectorProperty;
            if (prop != null)
                prop.PromptNewFile();
        }

        #region IPropertyControl Members

        public Type ViewModelType
        {
            get { return (typeof(FileSelectorProperty)); }
        }

        #endregion
    }
}
