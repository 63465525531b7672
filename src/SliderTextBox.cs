/*
 * A NumericTextBox and a Slider are built in code, and each is bound to this control's own
 * dependency properties, so both children edit one shared value. TheValue is the only two-way
 * link: a change typed in the box or dragged on the slider is written back to TheValue and then
 * shows in the other child. Minimum, Maximum and Increment flow one way into the children to set
 * their range and step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CalUI
{
    /// <summary>
    /// A slider, stepped by Increment between Minimum and Maximum, beside a text box; both show
    /// and set TheValue.
    /// </summary>
    public class SliderTextBox : UserControl
    {
        /// <summary>
        /// BindsTwoWayByDefault makes an outside binding on TheValue write back what the user
        /// enters without needing Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty TheValueProperty = DependencyProperty.Register("TheValue", typeof(double), typeof(SliderTextBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SliderTextBox), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SliderTextBox), new PropertyMetadata(100.0));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(double), typeof(SliderTextBox), new PropertyMetadata(1.0));

        public SliderTextBox()
        {
            var box = new NumericTextBox { Width = 50 };
            // With snapping on and TickFrequency bound to Increment, the slider settles only on
            // Minimum plus whole steps. For example, Minimum 0 and Increment 5 give 0, 5, 10 and
            // so on.
            var slider = new Slider { Width = 150, IsSnapToTickEnabled = true, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            box.SetBinding(TextBox.TextProperty, Bind(TheValueProperty));
            box.SetBinding(NumericTextBox.MinValueProperty, Bind(MinimumProperty));
            box.SetBinding(NumericTextBox.MaxValueProperty, Bind(MaximumProperty));
            slider.SetBinding(RangeBase.ValueProperty, Bind(TheValueProperty));
            slider.SetBinding(RangeBase.MinimumProperty, Bind(MinimumProperty));
            slider.SetBinding(RangeBase.MaximumProperty, Bind(MaximumProperty));
            slider.SetBinding(Slider.TickFrequencyProperty, Bind(IncrementProperty));
            // SmallChange uses the same Increment, so arrow keys move the slider one snap step.
            slider.SetBinding(RangeBase.SmallChangeProperty, Bind(IncrementProperty));
            var panel = new DockPanel();
            panel.Children.Add(box);
            panel.Children.Add(slider);
            // In the DockPanel the box docks left, and the slider, as the last child, fills the
            // rest.
            Content = panel;
        }

        private Binding Bind(DependencyProperty property)
        {
            // Source = this resolves each path on this control, not on its DataContext.
            return new Binding { Path = new PropertyPath(property), Source = this, Mode = property == TheValueProperty ? BindingMode.TwoWay : BindingMode.OneWay };
        }
    }
}
