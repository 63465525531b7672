/*
 * Shows a text display control as a text box bound to TextValue, which reads and writes straight
 * through to the underlying control's text. Pressing Return moves keyboard focus to the next
 * element.
 */
using Cal.CalIO;
using CalMAN_Workflow;
using System.Windows.Controls;
using System.Windows.Input;


namespace CalUI
{
    /// <summary>
    /// This class converts a @see CalIO.TextDisplayControl display control into a CalUI control.
    /// </summary>
    public class TextInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        private TextDisplayControl textControl;

        public TextInteractiveDisplayControl(TextDisplayControl control) : base(control)
        {
            textControl = control;
            _ControlTextValue = textControl.TextValue;
            this.ControlType = DisplayControlTypes.Text;
        }

        public string TextValue
        {
            get
            {
                return textControl.TextValue;
            }
            set
            {
                // The underlying control is written only when the text actually differs.
                if(TextValue != value)
                {
                    textControl.TextValue = value;
                }
            }
        }

        private string _ControlTextValue;


        /// <summary>
        /// Create the GUI control for this interactive display control.
        /// </summary>
        /// <returns>CalUI-compatible control</returns>
        public override object GetVisuals()
        {
            TextBox theBox = new TextBox();
            // A TextBox Text binding is two-way and by default updates its source when focus is
            // lost. Edits therefore reach the underlying control only when focus leaves the box.
            theBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("TextValue") { Source = this });
            theBox.KeyDown += theBox_KeyDown;
            return theBox;
        }

        private void theBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Moving focus on Return makes the binding commit the typed text without the user
                // tabbing away.
                System.Windows.Input.TraversalRequest request = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                System.Windows.UIElement elementWithFocus = System.Windows.Input.Keyboard.FocusedElement as System.Windows.UIElement;
                if(elementWithFocus != null)
                {
                    // The focused element is taken from Keyboard rather than sender; if it is not
                    // a UIElement, focus stays where it is.
                    elementWithFocus.MoveFocus(request);
                }
            }
        }

    }
}
