/*
 * Hosts a dark calibration panel whose state lives in a DarkCalVM, built from the given window
 * context and used as the data context. On load the control sets the scope to Display and points
 * the Calibrate button at itself. The scope property reads and writes straight through to the view
 * model. Disposing the control disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Markup;
using System.Windows.Threading;


using CalMAN_Workflow;
using CalAppPlatform;

using System.Xml.Serialization;


namespace CalUI
{
  /// <summary>
  /// Interaction logic for DarkCal.xaml
  /// </summary>
  public partial class DarkCal : UserControl, INotifyPropertyChanged, IDisposable
  {
    protected DarkCalVM darkCalVM;

      public DarkCal(ChildWindowBaseVM appContext)
    {
      this.InitializeComponent();
            darkCalVM = new DarkCalVM(appContext);
            // Bindings inherited from this control resolve against the view model, except the
            // Calibrate button, whose DataContext is changed on load.
            this.DataContext = darkCalVM;
            
      

    }

    private void DarkCal_Loaded(object sender, RoutedEventArgs e)
    {
      this.contextscope = ContextScopes.Display; //default
            // The button gets the control itself as its DataContext, so its bindings resolve
            // against this class rather than the view model.
            this.btnCalibrate.DataContext = this;

     
    }

    #region " * * * PRIVATE PROPERTIES * * * "
    #endregion

    #region " * * * PUBLIC PROPERTIES * * * "

    public ContextScopes contextscope
    {
      get
      {
          return this.darkCalVM.contextscope;
      }
      set
      {
                // Only a different value is forwarded, so setting the current scope again leaves
                // the view model untouched.
                if (this.darkCalVM.contextscope != value)
                {
                    this.darkCalVM.contextscope = value;


                }
      }
    }

    #endregion

    #region " * * * PUBLIC METHODS * * * "

    private void Calibrate_Click(object sender, RoutedEventArgs e)
    {
            this.darkCalVM.Calibrate();
      this.InvalidateVisual();
    }

    #endregion

    #region " * * * NOTIFY PROPERTY CHANGED * * * "

    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(String info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }

    #endregion //NOTIFY PROPERTY CHANGED

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      FrameworkElement element = e.OriginalSource as FrameworkElement;
      // Return is marked handled and moves focus to the next element in tab order, so pressing it
      // acts like Tab.
      if (e.Key == Key.Return)
      {
        e.Handled = true;
        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Only the first call with disposing true disposes the view model; the finalizer path sets
        /// the flag but leaves the managed view model alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    darkCalVM.Dispose();
                }

                disposedValue = true;
            }
        }

         ~DarkCal()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
      #endregion
    }
}
