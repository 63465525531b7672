/*
 * Shows a row of slider buttons and run cells and forwards clicks to the SliderWindow in its
 * DataContext. A button click sets SliderValue from the PatternIndex of the button's data point. A
 * cell click sets RunValue from the cell's integer Tag. Button width is recomputed from the grid
 * width and item count after resizes, source updates and layout passes, and is published through
 * ButtonWidth with change notification. The control also registers a bubbling routed event whose
 * arguments carry one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SuperSlider.xaml
    /// </summary>
    public partial class SuperSlider : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region construction
        //Manage a list of all added items
        List<Grid> items = new List<Grid>();
        double _ButtonWidth = 50.0f;

        public SuperSlider()
        {
            InitializeComponent();
        }
        #endregion

        #region interaction
        private void Value_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored when the sender is not a SliderButton, when its DataContext is
            // not an IMeasureDataPointInfo, or when this control's DataContext is not a
            // SliderWindow.
            SliderButton button = sender as SliderButton;
            if (button != null)
            {
                Cal.CalIO.IMeasureDataPointInfo HitButton = button.DataContext as Cal.CalIO.IMeasureDataPointInfo;
                SliderWindow sliderWindow = this.DataContext as SliderWindow;
                if (HitButton != null && sliderWindow != null)
                    sliderWindow.SliderValue = HitButton.PatternIndex;
            }
        }

        //Allow a custom event to be fired when a slider is clicked.
        public event SliderValueChangedEvent SliderValueChanged
        {
            add
            {
                this.AddHandler(SliderValueChangedEventHandler, value);
            }
            remove
            {
                this.RemoveHandler(SliderValueChangedEventHandler, value);
            }
        }
        /// <summary>
        /// Registered under the name "ValueChanged" with the Bubble strategy, so handlers attached
        /// through the SliderValueChanged wrapper can sit on this control or on any ancestor.
        /// </summary>
        public static readonly RoutedEvent SliderValueChangedEventHandler =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(SliderValueChangedEvent), typeof(SuperSlider));

        private void Rectangle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid rect = sender as Grid;
            int temp;
            // The Tag has to render as an integer. A non-numeric Tag fails TryParse, and the click
            // then does nothing.
            if(rect != null && int.TryParse(rect.Tag.ToString(), out temp))
            {
                SliderWindow sliderWindow = this.DataContext as SliderWindow;
                if (sliderWindow != null)
                    sliderWindow.RunValue = temp;
            } 
        } 
        #endregion

        #region Panelscroller/Slider button behavior
        private void TabsPanelScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void ButtonGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateButtonWidth();
        }
        private void SliderItemsControl_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            CalculateButtonWidth();
        }

        private void CalculateButtonWidth()
        {
            double scrollerWidth = ButtonGrid.ActualWidth;
            int itemCount = 0;
            if (SliderItemsControl.ItemsSource != null)
            {
                // ItemsSource is only an IEnumerable, so the items are counted by enumerating it.
                foreach (object _ in SliderItemsControl.ItemsSource)
                    itemCount++;
            }
            // Subtracts 2 units per item, then clamps the result to between 50 and 150. Example
            // with a width of 620: 6 items gives (620 − 12) / 6 ≈ 101.3, which is kept; 2 items
            // gives 308, cut to 150; 20 items gives 29, raised to 50.
            double ButtonWidth = (scrollerWidth - (itemCount * 2)) / itemCount;
            ButtonWidth = Math.Max(50.0, ButtonWidth);
            ButtonWidth = Math.Min(150.0, ButtonWidth);
            this.ButtonWidth = ButtonWidth;
        }

        public double ButtonWidth
        {
            get
            {
                return this._ButtonWidth;
            }
            set
            {
                // Only a real change raises a notification, so repeated recalculations that give
                // the same width notify nothing.
                if (value != _ButtonWidth)
                {
                    _ButtonWidth = value;
                    this.OnPropertyChanged("ButtonWidth");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// Runs after every layout pass, so ButtonWidth also follows changes that neither the size
        /// nor the source events report.
        /// </summary>
        private void SliderItemsControl_LayoutUpdated(object sender, EventArgs e)
        {
            CalculateButtonWidth();
        }

        SliderWindow lastContext;
        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            SliderWindow sliderWindow = this.DataContext as SliderWindow;
            // Holds the SliderWindow, or null when the new DataContext is some other type.
            lastContext = sliderWindow;
        }

        private void UserControl_DataContextChanged_2(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

    }
    /// <summary>
    /// Routed event arguments that carry one integer, given to the constructor and exposed as the
    /// public value field.
    /// </summary>
    public class SliderValueChangedEventArgs : RoutedEventArgs
    {
        public int value;
        public SliderValueChangedEventArgs(RoutedEvent evt, int v)
            : base(evt)
        {
            value = v;
        }
    }
}
