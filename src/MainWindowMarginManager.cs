/*
 * Computes margins from side-panel widths. MainWindowMarginManager binds its LeftWidth and
 * RightWidth to the Width of two given panels. Whenever a width or pin flag changes, it rebuilds
 * MainMargin so that only pinned panels take space, and notifies listeners through
 * INotifyPropertyChanged. MarginBindingHelper offers four attached properties that each drive one
 * side of a FrameworkElement's Margin, keeping sides that were never set from the element's
 * current margin.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Window = System.Windows.Window;

namespace CalUI
{
    /// <summary>
    /// Derives from FrameworkElement so it can own dependency properties and bindings. MainMargin
    /// itself is a plain property that binding targets follow through PropertyChanged.
    /// </summary>
    public class MainWindowMarginManager : FrameworkElement, System.ComponentModel.INotifyPropertyChanged
    {
        Window1VM mainAppContext;
        public MainWindowMarginManager(Window1VM mainAppContext, UIElement leftPanel, UIElement rightPanel)
        {
            this.mainAppContext = mainAppContext;

          
            // These bindings keep the widths in step with the panels, so resizing a panel updates
            // the margin without extra calls.
            this.SetBinding(LeftWidthProperty, new Binding("Width") { Source = leftPanel });
            this.SetBinding(RightWidthProperty, new Binding("Width") { Source = rightPanel });
        }

        public bool LeftPinned
        {
            get { return (bool)GetValue(LeftPinnedProperty); }
            set { SetValue(LeftPinnedProperty, value); }
        }

        /// <summary>
        /// All four properties share UpdateMargin, so any change recomputes both sides from the
        /// current values. When unset, the flags are false and the widths are 0.
        /// </summary>
        public static DependencyProperty LeftPinnedProperty =
            DependencyProperty.Register("LeftPinned", typeof(bool), typeof(MainWindowMarginManager), new PropertyMetadata(UpdateMargin));


        public bool RightPinned
        {
            get { return (bool)GetValue(RightPinnedProperty); }
            set { SetValue(RightPinnedProperty, value); }
        }

        public static DependencyProperty RightPinnedProperty =
            DependencyProperty.Register("RightPinned", typeof(bool), typeof(MainWindowMarginManager), new PropertyMetadata(UpdateMargin));


        public double LeftWidth
        {
            get { return (double)GetValue(LeftWidthProperty); }
            set { SetValue(LeftWidthProperty, value); }
        }

        public static DependencyProperty LeftWidthProperty =
            DependencyProperty.Register("LeftWidth", typeof(double), typeof(MainWindowMarginManager), new PropertyMetadata(UpdateMargin));


        public double RightWidth
        {
            get { return (double)GetValue(RightWidthProperty); }
            set { SetValue(RightWidthProperty, value); }
        }

        public static DependencyProperty RightWidthProperty =
            DependencyProperty.Register("RightWidth", typeof(double), typeof(MainWindowMarginManager), new PropertyMetadata(UpdateMargin));

        /// <summary>
        /// Example: LeftPinned true with LeftWidth 250, and RightPinned false with RightWidth 300,
        /// gives Left 250 and Right 0. Top and Bottom are always 0, and an unpinned panel
        /// contributes nothing whatever its width.
        /// </summary>
        static void UpdateMargin(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MainWindowMarginManager manager = obj as MainWindowMarginManager;
            if (manager != null)
            {
                Thickness margin = new Thickness()
                {
                    Left = manager.LeftPinned ? manager.LeftWidth : 0.0,
                    Right = manager.RightPinned ? manager.RightWidth : 0.0,
                };
                manager.MainMargin = margin;
            }
        }



        /// <summary>
        /// Starts as an all-zero Thickness until the first property change runs UpdateMargin.
        /// </summary>
        private Thickness _MainMargin;
        public Thickness MainMargin
        {
            get { return _MainMargin; }
            set
            {
                // Notifying only on a real change stops a recomputation that yields an equal value
                // from refreshing bound layouts.
                if (this._MainMargin != value)
                {
                    this._MainMargin = value;
                    this.OnPropertyChanged("MainMargin");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }

    /// <summary>
    /// Lets markup set single sides of an element's Margin, each from its own binding, without
    /// overwriting the sides nobody set.
    /// </summary>
    public static class MarginBindingHelper
    {

        #region DependencyProperties

        /// <summary>
        /// Registered as attached on MarginBindingHelper but read from whatever element carries it;
        /// only FrameworkElement targets are changed.
        /// </summary>
        public static DependencyProperty LeftWidthProperty =
           DependencyProperty.RegisterAttached("LeftWidth", typeof(double), typeof(MarginBindingHelper), new PropertyMetadata(UpdateMargin));

        public static double GetLeftWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(LeftWidthProperty);
        }

        public static void SetLeftWidth(DependencyObject obj, double value)
        {
            obj.SetValue(LeftWidthProperty, value);
        }

        public static DependencyProperty RightWidthProperty =
            DependencyProperty.RegisterAttached("RightWidth", typeof(double), typeof(MarginBindingHelper), new PropertyMetadata(UpdateMargin));

        public static double GetRightWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(RightWidthProperty);
        }

        public static void SetRightWidth(DependencyObject obj, double value)
        {
            obj.SetValue(RightWidthProperty, value);
        }

        public static DependencyProperty TopWidthProperty =
            DependencyProperty.RegisterAttached("TopWidth", typeof(double), typeof(MarginBindingHelper), new PropertyMetadata(UpdateMargin));

        public static double GetTopWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(TopWidthProperty);
        }

        public static void SetTopWidth(DependencyObject obj, double value)
        {
            obj.SetValue(TopWidthProperty, value);
        }

        public static DependencyProperty BottomWidthProperty =
            DependencyProperty.RegisterAttached("BottomWidth", typeof(double), typeof(MarginBindingHelper), new PropertyMetadata(UpdateMargin));

        public static double GetBottomWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(BottomWidthProperty);
        }

        public static void SetBottomWidth(DependencyObject obj, double value)
        {
            obj.SetValue(BottomWidthProperty, value);
        }
        #endregion DependencyProperties

        #region Callbacks

        /// <summary>
        /// Builds the new margin from all four attached values, then falls back to the element's
        /// existing Margin for sides with no local value. A bound side counts as local, since its
        /// binding expression is held as the local value.
        /// </summary>
        private static void UpdateMargin(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var target = obj as FrameworkElement;
            if (target != null)
            {
                var currentMargin = target.Margin;

                var newMargin = new Thickness((double)obj.GetValue(LeftWidthProperty),
                    (double)obj.GetValue(TopWidthProperty),
                                              (double)obj.GetValue(RightWidthProperty),
                    (double)obj.GetValue(BottomWidthProperty));

                // The side being changed always takes its attached value even when unset, so
                // clearing LeftWidth resets the left margin to 0 rather than keeping the old one.
                // Example: Margin (5,5,5,5) with only LeftWidth set to 120 gives (120,5,5,5).
                if (obj.ReadLocalValue(LeftWidthProperty) == DependencyProperty.UnsetValue && e.Property != LeftWidthProperty)
                    newMargin.Left = currentMargin.Left;

                if (obj.ReadLocalValue(TopWidthProperty) == DependencyProperty.UnsetValue && e.Property != TopWidthProperty)
                    newMargin.Top = currentMargin.Top;

                if (obj.ReadLocalValue(RightWidthProperty) == DependencyProperty.UnsetValue && e.Property != RightWidthProperty)
                    newMargin.Right = currentMargin.Right;

                if (obj.ReadLocalValue(BottomWidthProperty) == DependencyProperty.UnsetValue && e.Property != BottomWidthProperty)
                    newMargin.Bottom = currentMargin.Bottom;

                // Margin rejects NaN values, so any NaN side, for instance from a bound Width left
                // on Auto, becomes 0.
                if (double.IsNaN(newMargin.Left))
                {
                    newMargin.Left = 0;
                }

                if (double.IsNaN(newMargin.Top))
                {
                    newMargin.Top = 0;
                }

                if (double.IsNaN(newMargin.Right))
                {
                    newMargin.Right = 0;
                }

                if (double.IsNaN(newMargin.Bottom))
                {
                    newMargin.Bottom = 0;
                }

                // Writing only when the margin differs avoids a needless layout pass.
                if (target.Margin != newMargin)
                {
                    target.Margin = newMargin;
                }
            }
        }
        #endregion Callbacks
    }

}
