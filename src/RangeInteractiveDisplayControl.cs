/*
 * Presents a ranged display control as a SliderTextBox whose value, minimum, maximum and step are
 * all bound to this wrapper. Min, Max and Increment are read-only pass-throughs to the wrapped
 * control, so the slider's limits follow that control, while the value binds by name to
 * ControlValue on this object. The constructor uses the same Monitor tag as the numeric wrapper.
 */
namespace CalUI
{
    using CalMAN_Workflow;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows;

    public class RangeInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        // Fields
        private Cal.CalIO.RangedDisplayControl rangeControl;

        // Methods
        public RangeInteractiveDisplayControl(Cal.CalIO.RangedDisplayControl control) : base(control)
        {
            this.rangeControl = control;
            base.ControlType = Cal.CalIO.DisplayControlTypes.Monitor;
        }

        public override object GetVisuals()
        {
            // Each call creates a new SliderTextBox with its own four bindings, and all of them
            // use this wrapper as their source.
            SliderTextBox box1 = new SliderTextBox();
            Binding binding1 = new Binding("ControlValue");
            binding1.@Source = this;
            box1.SetBinding(SliderTextBox.TheValueProperty, binding1);
            Binding binding2 = new Binding("Min");
            binding2.@Source = this;
            box1.SetBinding(SliderTextBox.MinimumProperty, binding2);
            Binding binding3 = new Binding("Max");
            binding3.@Source = this;
            box1.SetBinding(SliderTextBox.MaximumProperty, binding3);
            // Increment, like Min and Max, has no setter, so these three bindings only carry
            // values from the wrapped control into the box.
            Binding binding4 = new Binding("Increment");
            binding4.@Source = this;
            box1.SetBinding(SliderTextBox.IncrementProperty, binding4);
            return box1;
        }

        // Properties
        public double Increment
        {
            get
            {
                return this.rangeControl.Increment;
            }
        }

        public double Max
        {
            get
            {
                return this.rangeControl.Max;
            }
        }

        public double Min
        {
            get
            {
                return this.rangeControl.Min;
            }
        }
    }
}
