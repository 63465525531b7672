/*
 * WPF code-behind for a property editor whose DataContext is expected to be a
 * ColorspaceOptionsProperty. Its gamut handler goes through that property's MainAppContext to the
 * main window view model to open the gamut target editor.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ColorspaceOptionsPropertyControl.xaml
    /// </summary>
    public partial class ColorspaceOptionsPropertyControl : UserControl, IPropertyControl
    {
        public Type ViewModelType { get { return typeof(ColorspaceOptionsProperty); } }

        public ColorspaceOptionsPropertyControl()
        {
            InitializeComponent();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void OpenGamutEditor(object sender, RoutedEventArgs e)
        {
            ColorspaceOptionsProperty colorspaceProp = this.DataContext as ColorspaceOptionsProperty;
            // The as-cast gives null for any other DataContext, and in that case the click is
            // ignored.
            if (colorspaceProp != null)
            {
                (colorspaceProp.MainAppContext as Window1VM).ShowGamutTargetEditor();
            }
        }

    }
}
