using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ColorComparatorControl.xaml
    /// </summary>
    public partial class ColorComparatorControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Declare the variable to hold the property value outside of the properties
        private double _ButtonWidth = 50;

        public ColorComparatorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Divides the grid width between the items and clamps the result to 50–150. Example: width
        /// 330 with 4 items gives (330-10)/4 = 80.
        /// </summary>
        private void CalculateButtonWidth()
        {
            //Get the actual width of the Grid containing the ItemContol.
            double width = ButtonGrid.ActualWidth;
            int itemCount = 0;
            // A null ItemsSource counts as zero items.
            if (ColorCompareItemControl.ItemsSource != null)
            {
                foreach (var item in ColorCompareItemControl.ItemsSource)
                {
                    itemCount++;
                }
            }
            //account for margins between buttons, Margin=3,3
            double calcWidth = (width - 10) / itemCount;
            //Min button width=50
            calcWidth = Math.Max(50, calcWidth);
            //Max button width=150
            calcWidth = Math.Min(150, calcWidth);
            // The setter only raises PropertyChanged when the value differs, so repeated layout
            // passes don't loop.
            ButtonWidth = calcWidth;            
        }

        public double ButtonWidth
        {
            get
            {
                return _ButtonWidth;
            }
            set
            {
                // You can set breakpoint here to check where the value is changed
                if (value != _ButtonWidth)
                {
                    _ButtonWidth = value;
                    OnPropertyChanged("ButtonWidth");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs on every layout pass, so the width follows resizes and item changes.
        /// </summary>
        private void ColorCompareLayoutUpdated(object sender, EventArgs e)
        {
            CalculateButtonWidth();
        }
    }
}
