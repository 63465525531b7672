using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// ForcedEnabledTextbox exists to work around a bug in WPF.
    /// If a textbox (WPFToolkit in particular) is embedded in a DataGrid that is bound to a collection of
    /// custom objects (such as SoftwareSetting), after editing the Software collection, the formatting in that DataGrid is lost.
    /// Because the DataTriggers don't fire, the CurrentCell.Styles data isn't populated and we can't interact with it.
    /// WPF isn't complete for accessing all DataGrid Cell properties, but this is the most efficient and simple work around.
    /// </summary>
    public class ForcedEnabledTextBox : TextBox
    {
        /// <summary>
        /// Overriding IsEnabled metadata for this type only keeps the DataGrid cell style from
        /// disabling the box. The default becomes true and the coerce callback returns the value
        /// unchanged.
        /// </summary>
        static ForcedEnabledTextBox()
        {
            //This overrides the IsEnabled property of the textbox. Because the DataGrid tries to override IsEnabled through a CellStyle, we have to do this.            
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(ForcedEnabledTextBox),
                new UIPropertyMetadata(true, IsEnabledPropertyChanged, CoerceIsEnabled));
        }

        /// <summary>
        /// Fires when the IsEnabled property changes
        /// </summary>
        private static void IsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// This is a part of WPF Dependency properties that coerces the value to the correct value. We just want to leave it as is.
        /// </summary>
        private static object CoerceIsEnabled(DependencyObject source, object value)
        {
            // Returning the incoming value unchanged means no parent or style coercion is applied
            // here.
            return value;
        }
    }
}
