using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UI_DDC.xaml
    /// </summary>
    public partial class UI_DDC : UserControl
    {
        public UI_DDC()
        {
            InitializeComponent();
            // DataContext is usually still null here; the DataContextChanged handler does the
            // later hookups.
            UpdateDataContext(DataContext as UI_DDC_VM);
        }

        #region Region_2.3.1_Methods

        void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDataContext(DataContext as UI_DDC_VM);
        }

        void UpdateDataContext(UI_DDC_VM ddcVM)
        {
            if (ddcVM != null)
            {
                // I don't want a circular source update, so I need to set the binding manually.
                ddcControls.ControlsList = ddcVM.ControlsList;
                ddcControls.ShowTitle = true;
                ddcControls.SetBinding(DisplayDatagridControl.SubTypeProperty, new Binding("DDC_Mode")
                {
                    Source = ddcVM,
                });
            }
        }        

        void Prev_DDC_Mode(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as UI_DDC_VM;
            if (vm != null)
            {
                // If the current mode is not in DDC_Modes, the index is -1: Prev then goes to the
                // last mode, while Next goes to the first mode.
                var index = Array.IndexOf(vm.DDC_Modes, vm.DDC_Mode);

                // Wraps from the first mode to the last; with 3 modes, index 0 becomes 3 and then
                // 2.
                if (index <= 0)
                    index = vm.DDC_Modes.Length;
                index--;

                vm.DDC_Mode = vm.DDC_Modes[index];
            }
        }

        void Next_DDC_Mode(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as UI_DDC_VM;
            if (vm != null)
            {
                var index = Array.IndexOf(vm.DDC_Modes, vm.DDC_Mode);
                index++;
                // Wraps past the last mode back to 0; with 3 modes, index 2 becomes 3 and then 0.
                if (index == vm.DDC_Modes.Length)
                    index = 0;

                vm.DDC_Mode = vm.DDC_Modes[index];
                vm.DDC_VM.CurrentDisplay.RefreshCache();
            }
        }
        #endregion
    }
}
