/*
 * A WPF window that connects one display, chosen through the view model, on a background worker
 * and then closes itself. The constructor binds the window to the view model and hooks the worker
 * events. When asked, it also starts a UDP surveyor whose chosen host is written into the selected
 * device's IP. A connect starts from the button, or on load once SetAutoConnect has been called.
 * DoConnect captures the init object that DoWork passes to AddDisplay, and the completion handler
 * closes the window. A close attempted during a search is vetoed and turned into a cancel request,
 * so the window closes only when the search returns.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using CalAppPlatform;
using UDP_Discovery;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for DisplayFinder.xaml
    /// </summary>
    public partial class DisplayFinder : Window, IDisposable
    {
        /// <summary>
        /// Disposed both when a search completes and in Dispose.
        /// </summary>
        private BackgroundWorker findDisplayWorker = new BackgroundWorker();
        protected UI_DisplaySettingsVM displayVM;
        protected DisplayInitObject displayInit;
        public DisplayHardwareResponse SearchResult;
        private Surveyor clientSurveyor;
        private bool disposedValue;
        /// <summary>
        /// Set only by SetAutoConnect, so a caller must call it before the window loads for the
        /// load handler to connect.
        /// </summary>
        private bool autoConnect;
        /// <summary>
        /// Set once by CancelConnect and never cleared, so later cancel requests do nothing.
        /// </summary>
        private bool cancled;

        public DisplayFinder(UI_DisplaySettingsVM findDisplayVM, bool createUDPSurveyor)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            displayVM = findDisplayVM;
            displayVM.PropertyChanged += displayVM_PropertyChanged;
            this.DataContext = displayVM;
            findDisplayWorker.DoWork += findMetersWorker_DoWork;
            findDisplayWorker.RunWorkerCompleted += findMetersWorker_RunWorkerCompleted;

            if (createUDPSurveyor)
            {
                // Exists only when the constructor is asked for it; every other use checks it for
                // null.
                clientSurveyor = new Surveyor(SourceFinder.UDP_DISCOVERY_PORT, SourceFinder.UDP_RESPONSE_PORT);
                udpDisplay.HostSelectionListBox.SelectionChanged += HostSelectionListBox_SelectionChanged;
                udpDisplay.UDP_Surveyor = clientSurveyor;
                UpdateUDPSurveyor();
            }
        }

        void displayVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedDeviceInfo")
                UpdateUDPSurveyor();
        }

        private void UpdateUDPSurveyor()
        {
            // A null surveyor means discovery was not requested, so a discovery-capable device
            // alone does not start a survey.
            if (displayVM.SelectedDeviceInfo.SupportsCalmanDiscovery && clientSurveyor != null)
            {
                // The survey is keyed to the device's socket port, so it is restarted with the new
                // port each time the selection changes.
                clientSurveyor.ClientServiceID = displayVM.SelectedDeviceInfo.SocketPort;
                clientSurveyor.StartSurvey();
            }
        }

        private void HostSelectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, such as a cleared host list, leaves the device IP unchanged.
            if (udpDisplay.HostSelectionListBox.SelectedValue != null && displayVM.SelectedDeviceInfo.SupportsCalmanDiscovery)
                displayVM.SelectedDeviceInfo.IP = udpDisplay.HostSelectionListBox.SelectedValue.ToString();
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started the search. If AddDisplay threw,
        /// DoWork never reset Searching, so it is cleared here before Close runs OnClosing, which
        /// would otherwise veto the close.
        /// </summary>
        private void findMetersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            displayVM.Searching = false;
            Close();
            findDisplayWorker.Dispose();
        }

        private void findMetersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            displayVM.Searching = true;
            // Uses the init object captured by DoConnect on the UI thread. SearchResult stays
            // public so the caller can read the outcome after the window closes; null means
            // nothing was registered.
            SearchResult = displayVM.ContextManager.AddDisplay(displayInit);
            if (SearchResult != null)
            {
                if (SearchResult.Status == HardwareConnectionStatus.Connected)
                {
                    displayVM.SelectedDeviceInfo.CurrentHardwareResponse = SearchResult;
                    // A connected response becomes both the device's current response and the
                    // context manager's active display.
                    displayVM.ContextManager.DisplayResponse = SearchResult;
                }
                else
                {
                    // A response that did not connect is unregistered, so no failed display stays
                    // in the context manager.
                    displayVM.ContextManager.RemoveDisplay(SearchResult);
                }
            }

            displayVM.Searching = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (autoConnect)
                DoConnect();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Searching is true only while the worker runs, so ordinary closes pass straight
            // through.
            if (displayVM.Searching)
            {
                e.Cancel = true;
                // The vetoed close is not retried here; the completion handler closes the window
                // once AddDisplay returns.
                CancelConnect(null, new RoutedEventArgs());
            }
            
            base.OnClosing(e);
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            DoConnect();
        }

        private void DoConnect()
        {
            // Kept in a field so the worker uses this device even if the selection changes
            // mid-search. RunWorkerAsync throws if a search is already running.
            displayInit = displayVM.SelectedDeviceInfo.DisplayInitObject;
            SearchingText.Text = Localizer.LOC("DISPLAY_SEARCHING") + " " + displayInit.DisplayInfo.Manufacture + " " +
                                 displayInit.DisplayInfo.Model;

            findDisplayWorker.RunWorkerAsync();
        }

        private void ComportSelector_DropDownOpened(object sender, EventArgs e)
        {
            displayVM.UpdateComPorts();
        }

        #region IDisposable Support
        
        /// <summary>
        /// disposedValue turns repeat calls into no-ops. The surveyor is also released on the
        /// finalizer path, but the worker only when disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    findDisplayWorker.Dispose();
                }
                if (clientSurveyor != null)
                {
                    clientSurveyor.Dispose();
                    clientSurveyor = null;
                }
            }
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DisplayFinder()
        {
            Dispose(false);
        }
        
        #endregion

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (autoConnect)
                DoConnect();
        }

        /// <summary>
        /// Preselects the display with the given ID
        /// </summary>
        public void PreSelectDevice(int displayID, out bool isConnected)
        {
            // If no licensed display has this ID, the selection is left unchanged and isConnected
            // stays false.
            isConnected = false;
            DisplayInitObjectWrapper display = displayVM.LicensedDisplays.FirstOrDefault(displayWrapper => displayWrapper.DisplayID == displayID);
            if (display != null)
            {
                // The manufacturer is set before the device itself is selected.
                displayVM.CurrentManufacturer = display.Manufacture;
                displayVM.SelectedDeviceInfo = display;
                isConnected = display.IsHardwareConnected;
            }
        }

        /// <summary>
        /// connectArg is read according to the device's transport. For example, "3" on a COMM
        /// device sets CommPort to 3, while a non-numeric value leaves it as is; on a socket device
        /// it becomes the IP. autoConnect is set even when the ID is not found, so the load handler
        /// connects whatever is selected.
        /// </summary>
        public void SetAutoConnect(int displayID, string connectArg, int GridX = 0, int GridY = 0)
        {
            autoConnect = true;
            DisplayInitObjectWrapper display = displayVM.LicensedDisplays.FirstOrDefault(displayWrapper => displayWrapper.DisplayID == displayID);

            if (display != null)
            {
                displayVM.SelectedDeviceInfo = display;
                int tcpPort;
                if (displayVM.SelectedDeviceInfo.COMM && int.TryParse(connectArg, out tcpPort))
                    displayVM.SelectedDeviceInfo.CommPort = tcpPort;
                if (displayVM.SelectedDeviceInfo.Socket) // IP ADDRESS
                    displayVM.SelectedDeviceInfo.IP = connectArg;
                // Both values must be non-negative to apply. With the defaults, the grid is reset
                // to 0,0; passing -1 for either keeps the existing grid.
                if(GridX >= 0 && GridY >= 0)
                {
                    displayVM.SelectedDeviceInfo.GridX = GridX;
                    displayVM.SelectedDeviceInfo.GridY = GridY;
                }
            }
        }

        /// <summary>
        /// The connection method is set on the wrapper before the port or IP is applied. This
        /// overload never touches the grid.
        /// </summary>
        public void SetAutoConnect(int displayID, ConnectionMethod connectionMethod, string connectArg)
        {
            autoConnect = true;
            DisplayInitObjectWrapper display = displayVM.LicensedDisplays.FirstOrDefault(displayWrapper => displayWrapper.DisplayID == displayID);

            if (display != null)
            {
                displayVM.SelectedDeviceInfo = display;
                display.CurrentConnectionMethod = connectionMethod;
                int tcpPort;
                if (displayVM.SelectedDeviceInfo.COMM && int.TryParse(connectArg, out tcpPort))
                    displayVM.SelectedDeviceInfo.CommPort = tcpPort;
                if (displayVM.SelectedDeviceInfo.Socket) // IP ADDRESS
                    displayVM.SelectedDeviceInfo.IP = connectArg;
            }
        }

        /// <summary>
        /// Cancels the current search.  The window closes once the current search finishes
        /// </summary>
        private void CancelConnect(object sender, RoutedEventArgs e)
        {
            // The check is done both outside and inside the lock, so CancelDisplayConnect runs at
            // most once however often close or cancel is triggered.
            if (!cancled)
            {
                lock (this)
                {
                    if (!cancled)
                    {
                        displayVM.ContextManager.CancelDisplayConnect();
                        SearchingText.Text = Localizer.LOC("CANCELING");
                        cancled = true;
                    }
                }
            }
        }
    }
}
