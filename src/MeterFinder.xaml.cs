using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using CalAppPlatform;
using Cal.CalIO;
using System.IO.Ports;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for MeterFinder.xaml
    /// </summary>
	public partial class MeterFinder : Window, IDisposable
    {
        public MeterFinderVM FinderVM { get; private set; }

        private bool disposedValue; // To detect redundant calls
        
        public MeterFinder(CalAppContext mainAppContext)
        {
            this.CustomSerialFlags = -1;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.InitializeComponent();
            FinderVM = new MeterFinderVM(mainAppContext);
            this.DataContext = FinderVM;
            findMetersWorker.DoWork += FindMetersWorker_DoWork;
            findMetersWorker.RunWorkerCompleted += FindMetersWorker_RunWorkerCompleted;
        }
        
        /// <summary>
        /// SerialMask goes to the view model, but CustomSerialFlags is still set to -1 here, so the
        /// auto-start in Window_Loaded does not run.
        /// </summary>
        public MeterFinder(CalAppContext mainAppContext, int SerialMask)
        {
            this.CustomSerialFlags = -1;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.InitializeComponent();
            FinderVM = new MeterFinderVM(mainAppContext, SerialMask);
            this.DataContext = FinderVM;
            findMetersWorker.DoWork += FindMetersWorker_DoWork;
            findMetersWorker.RunWorkerCompleted += FindMetersWorker_RunWorkerCompleted;
        }

        public bool USB_Only { get; set; }

        /// <summary>
        /// Allows specification of a serial port mask when
        /// finding a meter
        /// Use enum SerialPorts for viable values
        /// -1 is compatible-all serial channels (default)
        /// </summary>
        public int CustomSerialFlags { get; set; }

        /// <summary>
        /// Runs back on the UI thread once the search ends, with or without a result, so the window
        /// closes itself after every search. The worker is disposed only after Close has returned.
        /// </summary>
        private void FindMetersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FinderVM.Searching = false;
            this.Close();
            findMetersWorker.Dispose();
        }

        /// <summary>
        /// Runs on a worker thread, so anything here that touches WPF controls directly would
        /// throw. Only view-model calls are made, and each one blocks until its search times out.
        /// </summary>
        private void FindMetersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            FinderVM.Searching = true;

            //find the serial meters requested by user
            int serialFlags = 0;
            // A mask of -1 means no caller mask was given, so the mask is built from the
            // manufacturer checkboxes. Any other value is used exactly as it was given.
            if (this.CustomSerialFlags == -1)
            {
                //iterate all serial providers
                foreach (SerialMeterManufacturer mfg in this.FinderVM.SerialMeters)
                {
                    //if meter manufacturer checkBox is enabled
                    if (mfg.Enabled)
                    {
                        //we have a valid integer to look for this meter mfg in serial channels
                        if (int.TryParse(mfg.Value, out int intMfgFlags))
                        {
                            // The manufacturer values are combined as bit flags, so two
                            // enabled makers with values 2 and 4 give a mask of 6. If two entries
                            // share a bit, that bit is set once.
                            serialFlags |= intMfgFlags;
                        }
                    }
                }
            }
            else
            {
                serialFlags = this.CustomSerialFlags;
            }

            //if meter search was for USB Only meter types
            if (this.USB_Only)
            {
                //halt until time elapses trying to find some meters on available USB ports
                FinderVM.FindMeters();
            }
            else
            {
                if (FinderVM.ShowIpAddress == false)
                {            
                    //halt until time elapses trying to find some meters on available serial ports
                    FinderVM.FindMeters(serialFlags);                    
                }
                else
                {
                    FinderVM.FindMetersIpAddress(serialFlags);
                }
            }
            // This line is skipped if a FindMeters call throws; RunWorkerCompleted then clears
            // Searching so OnClosing does not keep cancelling every later close.
            FinderVM.Searching = false;
        }

        private BackgroundWorker findMetersWorker = new BackgroundWorker();

        #region Events
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A second OK click while a search is running is ignored, because RunWorkerAsync
            // throws on a busy worker.
            if (!findMetersWorker.IsBusy)
            {
                findMetersWorker.RunWorkerAsync();
            }
        }

        private void ComportSelector_DropDownOpened(object sender, EventArgs e)
        {
            FinderVM.UpdateComPorts();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // USB-only mode and a caller-supplied mask have nothing for the user to choose, so the
            // search starts as soon as the window loads.
            if (this.USB_Only || this.CustomSerialFlags != -1)
            {
                findMetersWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// A close during a search is refused and turned into a cancel request. The window then
        /// closes from RunWorkerCompleted once the search returns.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (FinderVM.Searching == true)
            {
                e.Cancel = true;
                this.CancelConnect(null, new RoutedEventArgs());
            }
            base.OnClosing(e);
        }
        #endregion

        #region Meter Finding Drama
        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    findMetersWorker.Dispose();                    
                }
            }
            // Set even when disposing is false, so a later Dispose(true) call does nothing.
            disposedValue = true;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MeterFinder()
        {
            Dispose(false);
        }
        #endregion

        private bool cancled = false;
        /// <summary>
        /// Double-checked flag, so the platform receives at most one cancel request per window,
        /// however many close attempts are made.
        /// </summary>
        private void CancelConnect(object sender, RoutedEventArgs e)
        {
            if(cancled==false)
            {
                lock(this)
                {
                    if(cancled==false)
                    {
                        FinderVM.MainAppContext.TheContextManager.CancelMeterConnect();
                        SearchingText.Text = Localizer.LOC("CANCELING");
                        cancled = true;
                    }
                }
            }
        }
        #endregion

        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            FinderVM.UpdateShowIpAddress();
        }
    }
}
