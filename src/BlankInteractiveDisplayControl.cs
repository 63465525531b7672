using Cal.CalIO;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// This class creates a blank placeholder in the UI.  It does not communicate with the UI model,
    /// so it can be used like a TextBlock or other decorative UI control.
    /// </summary>
    public class BlankInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        public BlankInteractiveDisplayControl(DynamicControl control)
            : base(control)
        {
            this.ControlType = DisplayControlTypes.Blank;
        }

        public override object GetVisuals()
        {
            // A single space gives the spacer a line height, so it takes up a row in the layout.
            return new TextBlock { Text = " " };
        }
    }
}
