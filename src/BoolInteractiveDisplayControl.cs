/*
 * Wraps a boolean display control so it appears as a WPF check box whose checked state reads and
 * writes the wrapped control's BoolValue through a binding to this object. The constructor keeps
 * the control and tags the type as Checkbox, and GetVisuals builds a new check box on every call.
 */
namespace CalUI
{
    using CalMAN_Workflow;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class BoolInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        // Fields
        private Cal.CalIO.BoolDisplayControl boolControl;

        // Methods
        public BoolInteractiveDisplayControl(Cal.CalIO.BoolDisplayControl control) : base(control)
        {
            this.boolControl = control;
            base.ControlType = Cal.CalIO.DisplayControlTypes.Checkbox;
        }

        public override object GetVisuals()
        {
            CheckBox box1 = new CheckBox();
            // The path names the BoolValue property below, and the source is this wrapper.
            // IsChecked binds two-way by default, so toggling the box writes through to the
            // wrapped control.
            Binding binding1 = new Binding("BoolValue");
            binding1.@Source = this;
            box1.SetBinding(CheckBox.IsCheckedProperty, binding1);
            return box1;
        }

        // Properties
        public bool BoolValue
        {
            get
            {
                return this.boolControl.BoolValue;
            }
            set
            {
                this.boolControl.BoolValue = value;
            }
        }
    }
}
