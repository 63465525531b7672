/*
 * Builds a left-aligned toggle button whose checked state is bound to this control's ControlValue
 * through the application's DoubleToBoolConverter resource, and labels it with the control's Label
 * or a localized on/off text.
 */
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CalUI
{
    /// <summary>
    /// This class converts a button display control into a CalUI button control.
    /// </summary>
    public class ButtonInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        public ButtonInteractiveDisplayControl(ButtonDisplayControl control)
            : base(control)
        {
            buttonControl = control;
            this.ControlType = DisplayControlTypes.Toggle;
        }

        private ButtonDisplayControl buttonControl;

        public override object GetVisuals()
        {
            ToggleButton toggle = new ToggleButton();
            toggle.HorizontalAlignment = HorizontalAlignment.Left;
            toggle.Content = Localizer.LOC("ON_OFF");
            if (string.IsNullOrEmpty(buttonControl.Label) == false)
            {
                // The localized default is replaced only when the label is non-empty, so a null or
                // empty label keeps the on/off text.
                toggle.Content = buttonControl.Label;
            }
            // The converter is looked up in Application.Current.Resources each time GetVisuals
            // runs, so that resource must already be registered by then.
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ControlValue"){ Source= this, Converter = (IValueConverter)Application.Current.Resources["DoubleToBoolConverter"], Mode = BindingMode.Default});
            
            return toggle;
        }
    }
}
