using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// See notes for ForcedEnabledTextBox
    /// </summary>
    public class ForcedEnabledCheckbox : CheckBox
    {
        /// <summary>
        /// Same override as ForcedEnabledTextBox. Checkboxes inside the grid keep their own
        /// IsEnabled, defaulting to true.
        /// </summary>
        static ForcedEnabledCheckbox()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(true, IsEnabledPropertyChanged, CoerceIsEnabled);
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(ForcedEnabledCheckbox), metadata);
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
            // The value passes through unchanged, so the checkbox keeps the IsEnabled it was
            // given.
            return value;
        }
    }
}
