/*
 * A status-indicator strip with a settings flyout. Setting CurrentAppContext builds a new
 * HardwareStatusIndicatorsVM and makes it the DataContext. The click handlers each choose a flyout
 * type and pass it to SetFlyOut, which shows, switches or hides the flyout. While the flyout is
 * open, the control is registered with WindowClickTracker so that a mouse-down outside it closes
 * the flyout. Disposing the control disposes the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for HardwareStatusIndicators.xaml
    /// </summary>
    public partial class HardwareStatusIndicators : UserControl, INotifyPropertyChanged, IHardwaresStatusUI, IDisposable
    {

        /// <summary>
        /// The change callback runs for each new value, and a null value leaves the earlier view
        /// model and DataContext in place.
        /// </summary>
        public static DependencyProperty CurrentAppContextProperty = DependencyProperty.Register("CurrentAppContext", typeof(CalAppContext), typeof(HardwareStatusIndicators), new PropertyMetadata(SetupAppContext));
        public CalAppContext CurrentAppContext
        {
            get { return (CalAppContext)GetValue(CurrentAppContextProperty); }
            set { SetValue(CurrentAppContextProperty, value); }
        }
        HardwareStatusIndicatorsVM indicatorVM;

        private static void SetupAppContext(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            HardwareStatusIndicators t = obj as HardwareStatusIndicators;
            if (t != null)
            {
                CalAppContext context = e.NewValue as CalAppContext;
                if (context != null)
                {
                    // A new view model is built for every non-null context, so indicatorVM and the
                    // DataContext always follow the latest context.
                    t.indicatorVM = new HardwareStatusIndicatorsVM(context);
                    t.DataContext = t.indicatorVM;
                }
            }

        }

        public double DropDownMaxHeight
        {
            get { return (double)GetValue(DropDownMaxHeightProperty); }
            set { SetValue(DropDownMaxHeightProperty, value); }
        }

        /// <summary>
        /// Defaults to 450 when the property is not set.
        /// </summary>
        public static readonly DependencyProperty DropDownMaxHeightProperty = DependencyProperty.Register("DropDownMaxHeight", typeof(double), typeof(HardwareStatusIndicators), new PropertyMetadata(450.00));

        public HardwareStatusIndicators()
        {
            InitializeComponent();
        }

        #region event Callbacks
        private void MeterCalibratePieTimer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetFlyOut(HardwareFlyoutType.Meter_Calibration);
        }

        private void Show_DDC(object sender, RoutedEventArgs e)
        {
            SetFlyOut(HardwareFlyoutType.Display_DDC);
        }

        

        private void RefreshSource_Click(object sender, RoutedEventArgs e)
        {
            // Both checks are needed because the context or its IO context may be unset, and in
            // that case the click does nothing.
            if (this.CurrentAppContext != null && this.CurrentAppContext.CurrentIOContext != null)
                this.CurrentAppContext.CurrentIOContext.SyncSource();
        }
       

        #endregion

        private void IndicatorControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only hides the flyout; CurrentFlyOut keeps its value.
            if (indicatorVM != null)
                indicatorVM.SettingsFlyoutVisibility = Visibility.Collapsed;
        }
        

        private void Grid_MouseUP(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the mouse-up does not bubble on to parent elements.
            e.Handled = true;

            FrameworkElement fe = sender as FrameworkElement;
            // Starts as the current flyout, so an element with no Tag reselects it, and SetFlyOut
            // then closes an open flyout.
            HardwareFlyoutType newflyouttype = indicatorVM.CurrentFlyOut;
            if (fe != null)
            {
                string fetag = fe.Tag != null ? fe.Tag.ToString() : null;
                if (fetag != null)
                    CalAppPlatform.AppUtility.EnumTryParse<HardwareFlyoutType>(fetag, out newflyouttype);
            }
            SetFlyOut(newflyouttype);
        }

        /// <summary>
        /// When closed, the flyout opens on the requested type. When open on the same type, it
        /// closes, and when open on a different type, it stays open and switches. For example, an
        /// open Meter_Calibration flyout goes to Display_DDC, while a second Meter_Calibration
        /// request closes it.
        /// </summary>
        public void SetFlyOut(HardwareFlyoutType newFlyOutType)
        {
            if (indicatorVM != null)
            {
                if (indicatorVM.SettingsFlyoutVisibility == Visibility.Collapsed)
                {
                    indicatorVM.SettingsFlyoutVisibility = Visibility.Visible;
                    // Each close path here and in IndicatorControl_PreviewMouseDown deregisters
                    // this same handler, pairing with this registration.
                    WindowClickTracker.RegisterForOutOfElementClick(this, IndicatorControl_PreviewMouseDown);

                }
                else if (indicatorVM.CurrentFlyOut == newFlyOutType)
                {
                    indicatorVM.SettingsFlyoutVisibility = Visibility.Collapsed;
                    WindowClickTracker.DeregisterForOutOfElementClick(this, IndicatorControl_PreviewMouseDown);
                }

                // Set in every branch, so even a close records the last requested type.
                indicatorVM.CurrentFlyOut = newFlyOutType;
            }
        }

        /// <summary>
        /// Called by WindowClickTracker on a mouse-down; the flyout closes only when the clicked
        /// element lies outside this control.
        /// </summary>
        private void IndicatorControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UIElement clickedElement = sender as UIElement;

            if (this.IsAncestorOf(clickedElement) == false)
            {
                indicatorVM.SettingsFlyoutVisibility = Visibility.Collapsed;
                WindowClickTracker.DeregisterForOutOfElementClick(this, IndicatorControl_PreviewMouseDown);
            }

            // Left unhandled so the click still reaches the element it was aimed at.
            e.Handled = false;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
        }

        #region IDisposable Support
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChaged(string propertyName)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// The view model is disposed only on the Dispose() path; the finalizer path skips it.
        /// Setting the flag afterwards makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (indicatorVM != null)
                        indicatorVM.Dispose();
                }
            }
            disposedValue = true;
        }

        ~HardwareStatusIndicators()
        {
            // Passes false so managed objects, which may already be finalized, are not touched.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Cleanup is done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
