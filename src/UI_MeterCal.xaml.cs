/*
 * Code-behind for the meter calibration panel. The calibrate button forwards to UI_MeterCalVM when
 * that is the DataContext, and Enter in a text box moves focus onward instead of being handled by
 * the box.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UI_MeterCal.xaml
    /// </summary>
    public partial class UI_MeterCal : UserControl, INotifyPropertyChanged
    {
        
        public UI_MeterCal()
        {
            this.InitializeComponent();

        }

        private void DarkCal_Loaded(object sender, RoutedEventArgs e)
        {
            // The button's bindings resolve against this control rather than the view model;
            // Calibrate_Click still reads the control's own DataContext.
            this.btnCalibrate.DataContext = this;
        }

        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is UI_MeterCalVM)
                (DataContext as UI_MeterCalVM).Calibrate();

            // Requests a re-render once calibration returns.
            InvalidateVisual();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var focusedTextBox = e.OriginalSource as FrameworkElement;

            // Enter acts like Tab: the key is marked handled and focus moves to the next element,
            // which for a TextBox with the default LostFocus update trigger pushes its text to the
            // source.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                e.Handled = true;
                focusedTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
