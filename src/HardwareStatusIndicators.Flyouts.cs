using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CalUI
{
    public partial class HardwareStatusIndicators
    {
        /// <summary>Clicks anywhere in the main window reach the outside-click close of the flyout.</summary>
        private void IndicatorControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
                WindowClickTracker.SetWindowToWatch(window);
        }

        /// <summary>Finds a network client and connects its source and display.</summary>
        private void FindClient_Click(object sender, RoutedEventArgs e)
        {
            if (indicatorVM != null)
            {
                using (var finder = new ClientFinder(indicatorVM.SourceVM, indicatorVM.DisplayVM) { Owner = Window.GetWindow(this) })
                    finder.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Visible when the flyout type bound is the one the parameter names.
    /// </summary>
    public class FlyoutVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
