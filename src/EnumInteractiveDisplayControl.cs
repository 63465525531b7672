/*
 * Presents an enumerated display control as a combo box of name/value pairs and keeps the
 * selection and ControlValue matched in both directions. A user's selection flows through
 * SelectedDisplayValue into ControlValue. Changes to the model's Value or AvailableValues arrive
 * through ControlPropertyChanged, which finds the matching pair and pushes it to the box on the
 * box's dispatcher. The updatingList flag marks those pushes, so the SelectionChanged they cause
 * does not write back into the model. GetVisuals must run before any model change notification,
 * because both handlers use the box it creates.
 */
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// This class converts an enumerated @see CalIO.EnumDisplayControl instance into
    /// a WPF UI control.
    /// </summary>
    public class EnumInteractiveDisplayControl : BaseInteractiveDisplayControl
    {
        private EnumDisplayControl enumControl;

        public EnumInteractiveDisplayControl(EnumDisplayControl control) : base(control)
        {
            this.enumControl = control;
            this.ControlType = DisplayControlTypes.Swatch;
        }

        /// <summary>
        /// A changed control's value generates a CalUI event that triggers an update of
        /// any bound control.
        /// </summary>
        /// <param name="sender">The control that changed.</param>
        /// <param name="e">Description of what is changing.</param>
        protected override void ControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                double currentVal = ControlValue;
                // A pair matches only by exact double equality on its Value. When none matches,
                // FirstOrDefault gives null, and the setter stores null without touching
                // ControlValue.
                SelectedDisplayValue = enumControl.AvailableValues.FirstOrDefault(pair => pair.Value == currentVal);
                // BeginInvoke queues the box update on the thread that owns the box, so it runs
                // after this handler has returned.
                theBox.Dispatcher.BeginInvoke(new Action( () =>
                {
                   
                    updatingList = true;
                    theBox.SelectedItem = SelectedDisplayValue;
                    updatingList = false;
                }));
            }
            if(e.PropertyName == "AvailableValues")
            {
                double currentVal = ControlValue;
                SelectedDisplayValue = enumControl.AvailableValues.FirstOrDefault(pair => pair.Value == currentVal);
                theBox.Dispatcher.BeginInvoke(new Action(() =>
                {

                    updatingList = true;
                    // The items source is replaced before the selection is set, so the selected
                    // pair is looked up in the new list.
                    theBox.ItemsSource = enumControl.AvailableValues;
                    theBox.SelectedItem = SelectedDisplayValue;
                    updatingList = false;
                }));
            }
            base.ControlPropertyChanged(sender, e);
        }

        private bool updatingList;
        private DisplayControlValue _SelectedDisplayValue;
        public DisplayControlValue SelectedDisplayValue
        {
            get
            {
                return _SelectedDisplayValue;
            }
            set
            {
                if (value != _SelectedDisplayValue)
                {
                    // During a programmatic list update the backing field is left as it is, but
                    // the change notification below is still raised.
                    if (updatingList == false)
                    {
                        _SelectedDisplayValue = value;
                        if (value != null)
                        {
                            // This assignment is how a user's choice reaches the model: the pair's
                            // numeric Value becomes ControlValue.
                            ControlValue = SelectedDisplayValue.Value;
                        }
                    }
                    OnPropertyChanged("SelectedDisplayValue");
                }
            }
        }

        private ComboBox theBox;

        /// <summary>
        /// Create the WPF control for communicating the underlying CalIO.EnumDisplayControl.
        /// </summary>
        /// <returns>The UI control</returns>
        public override object GetVisuals()
        {
            theBox = new ComboBox();
            theBox.HorizontalAlignment = HorizontalAlignment.Left;
            theBox.IsSynchronizedWithCurrentItem = true;
            theBox.DisplayMemberPath = "Name";
            theBox.ItemsSource = enumControl.AvailableValues;
            DisplayControlValue currentVal = enumControl.AvailableValues.FirstOrDefault(pair => pair.Value == this.ControlValue);
            // Setting the property here also writes the matched value back into ControlValue. This
            // happens before the SelectionChanged handler is attached, so the initial selection
            // does not pass through that handler.
            this.SelectedDisplayValue = currentVal;
            theBox.SelectedItem = SelectedDisplayValue;
            theBox.SelectionChanged += theBox_SelectionChanged;
            return theBox;
        }

        private void theBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null for a cleared selection or any item that is not a
            // DisplayControlValue. The setter then stores null and leaves ControlValue unchanged.
            SelectedDisplayValue = theBox.SelectedItem as DisplayControlValue;
        }
    }
}
