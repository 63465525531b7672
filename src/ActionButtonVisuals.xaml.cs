/*
 * Forwards clicks to the ActionButtonWindow in its DataContext, passing whether Alt was held, and
 * stops empty tooltips from opening.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ActionButtonVisuals.xaml
    /// </summary>
    public partial class ActionButtonVisuals : UserControl
    {

        public ActionButtonVisuals()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ActionButtonWindow This = this.DataContext as ActionButtonWindow;
            // Alt is read when the click event fires, so it must still be down at that moment.
            var altHeld = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);

            This?.ActionButton_Click(altHeld);
        }

        private void ActionButtonControl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Marking the event handled cancels opening when the tooltip is null or only
            // whitespace.
            if(this.ToolTip == null || string.IsNullOrWhiteSpace(this.ToolTip.ToString()))
            {
                e.Handled = true;
            }
        }

    }
}
