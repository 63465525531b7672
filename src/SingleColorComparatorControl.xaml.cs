/*
 * Comparator control that holds a validated CurrentDeltaE dependency property and three checkbox
 * options for its XAML to bind to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for SingleColorComparatorControl.xaml
    /// </summary>
    public partial class SingleColorComparatorControl : UserControl
    {
        /// <summary>
        /// ValidateDeVal is the validate callback; a rejected value makes SetValue throw
        /// ArgumentException, and the default is 0.0.
        /// </summary>
        public static readonly DependencyProperty CurrentDeltaEProperty = DependencyProperty.Register("CurrentDeltaE",
            typeof(double), typeof(SingleColorComparatorControl), new PropertyMetadata(0.0), ValidateDeVal);

        /// <summary>
        /// Each control gets its own options: dark background and maximize difference start
        /// requested, difference numbers do not. Getter-only properties keep the instances fixed
        /// while bindings change their state.
        /// </summary>
        CheckBoxProperty _UseDarkBackground = new CheckBoxProperty(CheckBoxTypes.UseDarkBackgroundColor) {IsRequested = true};
        public CheckBoxProperty UseDarkBackground { get { return _UseDarkBackground; } }

        CheckBoxProperty _ShowDifferenceNumbers = new CheckBoxProperty(CheckBoxTypes.ShowDifferenceNumbers) { IsRequested = false};
        public CheckBoxProperty ShowDifferenceNumbers { get { return _ShowDifferenceNumbers; } }

        CheckBoxProperty _MaximizeDifference = new CheckBoxProperty(CheckBoxTypes.MaximizeDifference) { IsRequested = true };
        public CheckBoxProperty MaximizeDifference { get { return _MaximizeDifference; } }


        public SingleColorComparatorControl()
        {
            InitializeComponent();
        }

        public double CurrentDeltaE
        {
            get 
            {
                object value = GetValue(CurrentDeltaEProperty);
                if (value == null) return 0.0;
                return (double)value;
            }
            set { SetValue(CurrentDeltaEProperty, value); }
        }

        public static bool ValidateDeVal(object value)
        {
            double val;
            bool ret = false;
            if (value != null)
            {
                // A value passes when its ToString text parses as a double; null is rejected, so
                // 1.5 passes and an unparsable text fails.
                ret = Double.TryParse(value.ToString(), out val);
            }
            return ret;
        }

    }
}
