/*
 * Window that shows DDC controls from a UI_DDC_VM built from the given app context and lets the
 * user step through its DDC_Modes with wraparound. The grid's SubType is bound to the VM's
 * DDC_Mode, so stepping modes updates the grid. Closing hides the window instead, so the same
 * instance can be shown again; IsOpen is cleared then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CalMAN_Workflow;
using Cal.CalIO;
using System.ComponentModel;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for UI_DDC_Window.xaml
    /// </summary>
    public partial class UI_DDC_Window : Window
    {
        private UI_DDC_VM DDC_ControlsVM;

        public UI_DDC_Window(CalAppContext appContext)
            : base()
        {
            DDC_ControlsVM = new UI_DDC_VM(appContext);
            // DataContext is set before InitializeComponent so bindings in the XAML find the VM as
            // they load.
            this.DataContext = DDC_ControlsVM;
            InitializeComponent();
            UpdateDataContext(DDC_ControlsVM);
        }

        private void UpdateDataContext(UI_DDC_VM ddcVM)
        {
            if (ddcVM != null)
            {
                // The controls list is copied over once, while SubType stays bound so later mode
                // changes reach the grid.
                ddcControls.ControlsList = ddcVM.ControlsList;
                ddcControls.ShowTitle = true;

                ddcControls.SetBinding(DisplayDatagridControl.SubTypeProperty, new Binding("DDC_Mode") { Source = ddcVM });
            }
        }

        private void Prev_DDC_Mode(object sender, RoutedEventArgs e)
        {
            UI_DDC_VM vm = this.DataContext as UI_DDC_VM;
            if(vm != null)
            {
                // Steps back and wraps from the first mode to the last; a mode not in the list
                // gives -1, which becomes the last mode.
                int indOf = Array.IndexOf(vm.DDC_Modes, vm.DDC_Mode);
                // With three modes, index 0 becomes 3 and then 2, the last.
                if (indOf <= 0) indOf = vm.DDC_Modes.Length;
                indOf--;
                vm.DDC_Mode = vm.DDC_Modes[indOf];
            }
        }

        private void Next_DDC_Mode(object sender, RoutedEventArgs e)
        {
            UI_DDC_VM vm = this.DataContext as UI_DDC_VM;
            if (vm != null)
            {
                int indOf = Array.IndexOf(vm.DDC_Modes, vm.DDC_Mode);
                // With three modes, index 2 becomes 3 and wraps to 0; a mode not in the list gives
                // -1, which becomes 0, the first.
                indOf++;
                if (indOf == vm.DDC_Modes.Length) indOf = 0;
                vm.DDC_Mode = vm.DDC_Modes[indOf];
            }
        }

        public bool IsOpen { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancelling the close keeps the window object alive; IsOpen is only cleared here,
            // never set.
            this.Hide();
            IsOpen = false;
            e.Cancel = true;
        }
    }
}
