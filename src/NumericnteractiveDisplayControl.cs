/*
 * Presents a numeric dynamic control as a NumericTextBox whose text, minimum and maximum are bound
 * to properties of this wrapper. Min and Max read straight from the wrapped control, and
 * ControlValue is also resolved by name on this object although this class does not declare it.
 * The constructor sets the control type to Monitor.
 */
namespace CalUI
{
    using CalMAN_Workflow;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class NumericnteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        // Fields
        private Cal.CalIO.NumericDynamicControl numericControl;

        // Methods
        public NumericnteractiveDisplayControl(Cal.CalIO.NumericDynamicControl control) : base(control)
        {
            this.numericControl = control;
            base.ControlType = Cal.CalIO.DisplayControlTypes.Monitor;
        }

        public override object GetVisuals()
        {
            NumericTextBox box1 = new NumericTextBox();
            // TextBox.Text updates its source when focus leaves by default, not on every
            // keystroke, so ControlValue changes only after editing ends.
            Binding binding1 = new Binding("ControlValue");
            binding1.@Source = this;
            box1.SetBinding(TextBox.TextProperty, binding1);
            // Min and Max have no setters, so these two bindings carry limits from the wrapped
            // control into the box and never back.
            Binding binding2 = new Binding("Min");
            binding2.@Source = this;
            box1.SetBinding(NumericTextBox.MinValueProperty, binding2);
            Binding binding3 = new Binding("Max");
            binding3.@Source = this;
            box1.SetBinding(NumericTextBox.MaxValueProperty, binding3);
            return box1;
        }

        // Properties
        public double Max
        {
            get
            {
                return this.numericControl.Max;
            }
        }

        public double Min
        {
            get
            {
                return this.numericControl.Min;
            }
        }
    }
}
