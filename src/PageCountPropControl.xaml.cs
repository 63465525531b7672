/*
 * Property editor for PageCountProperty whose two buttons ask that view model to add or remove a
 * report page. The host assigns the view model as DataContext after matching ViewModelType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for PageCountPropControl.xaml
    /// </summary>
    public partial class PageCountPropControl : UserControl, IPropertyControl
    {
        public PageCountPropControl()
        {
            InitializeComponent();
        }

        #region IPropertyControl Members

        public Type ViewModelType
        {
            get { return (typeof(PageCountProperty)); }
        }

        private void Remove_Page_Click(object sender, RoutedEventArgs e)
        {
            // With no matching DataContext the click is ignored rather than throwing.
            PageCountProperty prop = this.DataContext as PageCountProperty;
            if (prop != null)
                prop.RemoveReportPage();
        }

        private void Add_Page_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the remove handler; page bookkeeping is left to the view model.
            PageCountProperty prop = this.DataContext as PageCountProperty;
            if (prop != null)
                prop.AddReportPage();
        }
        #endregion
    }
}
