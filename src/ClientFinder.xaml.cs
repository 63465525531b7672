/*
 * Picks the client source and display on the two view models by ID, runs a UDP survey for hosts,
 * and copies the host the user picks into both devices' IP. On Connect, a background worker adds
 * the source and then the display to their context managers, skipping any device whose checkbox is
 * off. Devices already connected start with their checkbox cleared and disabled. The worker sets
 * Searching on the display view model while it runs. The completion handler clears Searching,
 * reports any error and closes the window, and disposal releases the worker and the surveyor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;
using System.ComponentModel;
using System.Windows.Threading;
using UDP_Discovery;
using System.Windows.Controls.Primitives;

namespace CalUI
{
    public partial class ClientFinder : System.Windows.Window, IDisposable, INotifyPropertyChanged
    {
        private UI_SourceSettingsVM findSourceVM;
        private UI_DisplaySettingsVM findDisplayVM;

        /// <summary>
        /// One worker serves every attempt; Connect_Click checks IsBusy, so a second click during
        /// an attempt is ignored.
        /// </summary>
        private BackgroundWorker ConnectWorker = new BackgroundWorker();
        /// <summary>
        /// Both default to true, and the constructor clears either one whose device already reports
        /// IsHardwareConnected.
        /// </summary>
        private bool _ConnectSource = true;
        private bool _ConnectDisplay = true;

        /// <summary>
        /// Created and started in the constructor; Dispose disposes it and sets it to null, so a
        /// later Dispose call skips it.
        /// </summary>
        private UDP_Discovery.Surveyor clientSurveyor = null;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The selections are set on the passed view models before they are stored. First throws
        /// InvalidOperationException when no supported entry has the requested ID, so the window is
        /// never built in that case.
        /// </summary>
        public ClientFinder(UI_SourceSettingsVM findSourceVM, UI_DisplaySettingsVM findDisplayVM, int clientSourceID = 26, int clientDisplayID = 38)
        {
            findSourceVM.SelectedDeviceInfo = findSourceVM.SupportedSources.First((source) => source.SourceID == clientSourceID);
            findDisplayVM.SelectedDeviceInfo = findDisplayVM.SupportedDisplays.First((display) => display.DisplayID == clientDisplayID);

            this.findSourceVM = findSourceVM;
            this.findDisplayVM = findDisplayVM;

            InitializeComponent();

            // Bindings in the window resolve against the display view model, not this window,
            // including the Searching flag the worker toggles.
            this.DataContext = findDisplayVM;
            clientSurveyor = new Surveyor(SourceFinder.UDP_DISCOVERY_PORT, SourceFinder.UDP_RESPONSE_PORT);

            // The surveyor is given the display's socket port before StartSurvey runs.
            clientSurveyor.ClientServiceID = findDisplayVM.SelectedDeviceInfo.SocketPort;

            udpDisplay.HostSelectionListBox.SelectionChanged += HostSelectionListBox_SelectionChanged;
                        
            udpDisplay.UDP_Surveyor = clientSurveyor;

            clientSurveyor.StartSurvey();

            ConnectWorker.DoWork += findMetersWorker_DoWork;
            ConnectWorker.RunWorkerCompleted += findMetersWorker_RunWorkerCompleted;

            // A device already connected is left out of the attempt, and its checkbox is disabled
            // so the user cannot turn it back on.
            if (findSourceVM.SelectedDeviceInfo.IsHardwareConnected)
            {
                ConnectSource = false;
                sourceConnectCB.IsEnabled = false;
            }

            if (findDisplayVM.SelectedDeviceInfo.IsHardwareConnected)
            {
                ConnectDisplay = false;
                displayConnectCB.IsEnabled = false;
            }
        }

        private void HostSelectionListBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The source and display share the one chosen host, so both get the same IP. A new
            // search clears the hosts found, and with them the selection.
            if (udpDisplay.HostSelectionListBox.SelectedValue == null)
                return;
            findDisplayVM.SelectedDeviceInfo.IP = udpDisplay.HostSelectionListBox.SelectedValue.ToString();
            findSourceVM.SelectedDeviceInfo.IP = udpDisplay.HostSelectionListBox.SelectedValue.ToString();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (!ConnectWorker.IsBusy)
            {
                ConnectWorker.RunWorkerAsync();
            }
        }

        public bool ConnectSource
        {
            get
            {
                return _ConnectSource;
            }
            set
            {
                if (value != _ConnectSource)
                {
                    _ConnectSource = value;
                    OnPropertyChanged("ConnectSource");
                }
            }
        }

        public bool ConnectDisplay
        {
            get
            {
                return _ConnectDisplay;
            }
            set
            {
                if (value != _ConnectDisplay)
                {
                    _ConnectDisplay = value;
                    OnPropertyChanged("ConnectDisplay");
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread, so the status text is set through Dispatcher.Invoke. The source
        /// is tried before the display. A non-null response is always stored on the context
        /// manager, but it is stored on the selected device only when its Status is Connected. A
        /// null response changes nothing.
        /// </summary>
        private void findMetersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            findDisplayVM.Searching = true;
            Util.DoAllDrawEvents(this.Dispatcher);

            if (ConnectSource)
            {
                // Read into a local before the Invoke so the status lambda and AddSource use the
                // same init object.
                var sourceToConnect = findSourceVM.SelectedDeviceInfo.SourceInit;
                this.Dispatcher.Invoke(new Action(() => SearchingText.Text = Localizer.LOC("SOURCE_SEARCHING") + " " + sourceToConnect.SourceInfo.Manufacture + " " + sourceToConnect.SourceInfo.Model));
                Util.DoAllDrawEvents(this.Dispatcher);
                var response = findSourceVM.ContextManager.AddSource(sourceToConnect);
                if (response != null)
                {
                    if (response.Status == Cal.CalIO.HardwareConnectionStatus.Connected)
                    {
                        findSourceVM.SelectedDeviceInfo.CurrentHardwareResponse = response;
                    }
                    findSourceVM.ContextManager.SourceResponse = response;
                }
            }
            if (ConnectDisplay)
            {
                var displayInit = findDisplayVM.SelectedDeviceInfo.DisplayInitObject;
                this.Dispatcher.Invoke(new Action(() => SearchingText.Text = Localizer.LOC("DISPLAY_SEARCHING") + " " + displayInit.DisplayInfo.Manufacture + " " + displayInit.DisplayInfo.Model));
                Util.DoAllDrawEvents(this.Dispatcher);
                var response = findDisplayVM.ContextManager.AddDisplay(displayInit);
                if (response != null)
                {
                    if (response.Status == Cal.CalIO.HardwareConnectionStatus.Connected)
                    {
                        findDisplayVM.SelectedDeviceInfo.CurrentHardwareResponse = response;
                    }
                    findDisplayVM.ContextManager.DisplayResponse = response;
                }
            }

            // Reached only when neither add throws; otherwise the completion handler clears
            // Searching instead.
            findDisplayVM.Searching = false;
        }

        /// <summary>
        /// The window closes after the attempt whatever the outcome. An attempt that threw skipped
        /// the worker's own reset of Searching, and its error is shown here.
        /// </summary>
        private void findMetersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            findDisplayVM.Searching = false;
            if (e.Error != null)
            {
                CalMAN_Workflow.AppLogger.WriteExceptionMessage(e.Error);
                UI_IUserInteraction.ShowUserMessage(e.Error.Message, Title, System.Windows.Forms.MessageBoxIcon.Error);
            }
            Close();
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The worker is disposed only on an explicit Dispose, while the surveyor is disposed from
        /// the finalizer path too. The _disposed flag turns any later call into a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    ConnectWorker.Dispose();
                }
                if (clientSurveyor != null)
                {
                    clientSurveyor.Dispose();
                    clientSurveyor = null;
                }
                _disposed = true;
            }
        }
        ~ClientFinder()
        {
            Dispose(false);
        }
        private bool _disposed = false;
        #endregion IDisposable Members

        protected void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
