/*
 * Text box that accepts only digits, the culture's decimal separator and its negative sign as
 * typed input. It clamps any parsable text into MinValue..MaxValue when focus leaves and whenever
 * either bound changes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CalUI
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// The extreme double defaults leave the box unbounded until a bound is set.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double),
            typeof(NumericTextBox), new PropertyMetadata(Double.MinValue, UpdatedMinMax));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double),
            typeof(NumericTextBox), new PropertyMetadata(Double.MaxValue, UpdatedMinMax));

        public NumericTextBox()
            : base()
        {
            this.PreviewTextInput += TheTextBox_PreviewTextInput;
            LostFocus += NumericTextBox_LostFocus;
        }

        void NumericTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckMinMix();
        }

        void TheTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the typed text before it reaches the box.
            e.Handled = !AreAllValidNumericChars(e.Text);
        }

        bool AreAllValidNumericChars(string str)
        {
            string DecimalSeperator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string NegSign = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            foreach (char c in str)
            {
                // Each character is checked alone, so "1-2" passes this filter; it then fails to
                // parse and the clamp leaves it as typed.
                if (!Char.IsDigit(c) && !DecimalSeperator.Contains(c) && !NegSign.Contains(c))
                    return false;
            }
            return true;
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        static void UpdatedMinMax(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox tb = d as NumericTextBox;
            if (tb != null) tb.CheckMinMix();
        }

        /// <summary>
        /// Text that does not parse is left unchanged. With MinValue 0 and MaxValue 10, "12"
        /// becomes "10" and "-3" becomes "0".
        /// </summary>
        void CheckMinMix()
        {
            double val;
            if (double.TryParse(this.Text, out val))
            {
                if (val < MinValue) this.Text = MinValue.ToString();
                if (val > MaxValue) this.Text = MaxValue.ToString();
            }
        }




    }
}
