/*
 * Hosts the floating pattern display. The constructor builds a FloatingPatternWindowVM from the
 * app context and makes it the data context of the patterns control, and the window title follows
 * that control's current pattern title. Closing only hides the window, so it persists until
 * Dispose releases the view model. Maximizing switches to a borderless full-screen view, and
 * restoring brings the border back. A mouse press toggles between the two.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for FloatingPatternWindow.xaml
    /// </summary>
    public partial class FloatingPatternWindow : Window, IDisposable
    {
        private FloatingPatternWindowVM patternVM;
        CalAppContext theAppContext;


        public FloatingPatternWindow(CalAppContext theAppContext)
        {
            InitializeComponent();
            patternVM = new FloatingPatternWindowVM(theAppContext);
            this.patterns.DataContext = patternVM;
            this.theAppContext = theAppContext;

            // The binding source is the patterns control, not the window's data context, so the
            // title changes whenever CurrentPatternControl or its PatternTitle changes.
            this.SetBinding(TitleProperty, new System.Windows.Data.Binding("CurrentPatternControl.PatternTitle") { Source = this.patterns });
            
        }

        /// <summary>
        /// Cancelling the close keeps the window and its view model alive so it can be shown again;
        /// only Dispose tears the view model down.
        /// </summary>
        private void JustHide(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.patternVM.Dispose();
                }
            }
            this.disposedValue = true;
        }
        ~FloatingPatternWindow()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool updatingSizing = false;
        object updatingSizingLocker = new object();
        private void Window_StateChanged_1(object sender, EventArgs e)
        {
            if (!updatingSizing)
            {
                lock (updatingSizingLocker)
                {
                    if (!updatingSizing)
                    {
                        // Setting WindowState below raises StateChanged again on this same thread.
                        // The lock is re-entrant there, so the flag is what makes those nested
                        // calls return at once.
                        updatingSizing = true;
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowStyle = WindowStyle.None;
                            Util.DoAllDrawEvents(Dispatcher);
                            // Restoring and then maximizing again applies the maximize under the
                            // borderless style.
                            this.WindowState = System.Windows.WindowState.Normal;
                            this.WindowState = System.Windows.WindowState.Maximized;
                            this.patterns.IsFullScreen = true;
                        }
                        else
                        {
                            this.WindowStyle = WindowStyle.SingleBorderWindow;
                            this.patterns.IsFullScreen = false;
                        }
                        updatingSizing = false;
                    }
                }
            }
        }

        private void LayoutRoot_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }
    }
}
