/*
 * A window that connects a source device. It either uses the device picked in the bound source
 * settings view model, or, after a SetAutoConntect overload, tries a list of source IDs itself. A
 * UDP surveyor lists hosts that answer the discovery probe, and picking one writes its address
 * into the selected device. Connecting runs on a background worker that adds the source through
 * the context manager. A connected source is kept, and the user is offered a device update if one
 * is reported; any other result is removed. When the worker finishes the window closes, except
 * after a failed automatic attempt, where it stays open and restarts the survey. Closing during a
 * search is turned into a cancel request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using UDP_Discovery;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SourceFinder.xaml
    /// </summary>
    public partial class SourceFinder
        : Window, IDisposable
    {
        /// <summary>
        /// Discovery port and response port handed to the Surveyor.
        /// </summary>
        internal const int UDP_DISCOVERY_PORT = 3529;
        internal const int UDP_RESPONSE_PORT = 3530;

        protected UI_SourceSettingsVM sourceVM;
        private Surveyor clientSurveyor;
        private bool disposedValue;
        protected SourceInitObject sourceInit;
        private BackgroundWorker findSourcewWorker = new BackgroundWorker();
        /// <summary>
        /// The last AddSource result, set by the worker and read by onAddedSource.
        /// </summary>
        public SourceHardwareResponse SearchResult;

        public SourceFinder(UI_SourceSettingsVM findSourceVM, bool startSurvey = true)
        {
            this.sourceVM = findSourceVM;
            this.clientSurveyor = new Surveyor(UDP_DISCOVERY_PORT, UDP_RESPONSE_PORT);
            // A change of SelectedDeviceInfo restarts the survey for the new device; the handler
            // is removed in Dispose.
            this.sourceVM.PropertyChanged += SourceVM_PropertyChanged;
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.DataContext = findSourceVM;

            this.findSourcewWorker.DoWork += findSourceWorker_DoWork;
            this.findSourcewWorker.RunWorkerCompleted += findMetersWorker_RunWorkerCompleted;

            this.udpDisplay.HostSelectionListBox.SelectionChanged += HostSelectionListBox_SelectionChanged;
            this.udpDisplay.UDP_Surveyor = clientSurveyor;
            // With startSurvey false, no survey runs until the selected device changes or another
            // path calls UpdateUDPSurveyor.
            if (startSurvey)
            {
                this.UpdateUDPSurveyor();
            }
        }

        private void SourceVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedDeviceInfo")
            {
                UpdateUDPSurveyor();
            }
        }

        private void UpdateUDPSurveyor()
        {
            // Surveys only for devices flagged for discovery, using the device's socket port as
            // the service ID.
            if (sourceVM.SelectedDeviceInfo.SupportsCalmanDiscovery)
            {
                clientSurveyor.ClientServiceID = sourceVM.SelectedDeviceInfo.SocketPort;
                clientSurveyor.StartSurvey();
            }
        }

        private void HostSelectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen host into the device's IP only when something is selected and the
            // device supports discovery.
            if (udpDisplay.HostSelectionListBox.SelectedValue != null && sourceVM.SelectedDeviceInfo.SupportsCalmanDiscovery)
            {
                sourceVM.SelectedDeviceInfo.IP = udpDisplay.HostSelectionListBox.SelectedValue.ToString();
            }
        }

        /// <summary>
        /// Runs when the worker ends. On the automatic path it turns DLL error display back on
        /// (DoConnect turned it off) and clears the ID list and argument, so a later Connect takes
        /// the manual path. It then closes on success or restarts the survey on failure. The manual
        /// path always closes, connected or not.
        /// </summary>
        void findMetersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            sourceVM.Searching = false;
            if(autoConnectSourceIDs != null)
            {
                CalMAN_Workflow.DllErrorHandler.ShowDllErrors = true;
                autoConnectSourceIDs = null;
                autoConnectArg = null;
                if (autoConnectConnected)
                {
                    this.Close();
                }
                else
                {
                    UpdateUDPSurveyor();
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// autoConnect makes Window_Loaded start a connection; a non-null autoConnectSourceIDs
        /// selects the list-driven path in the worker and in DoConnect.
        /// </summary>
        bool autoConnect;
        bool autoConnectConnected;
        List<int> autoConnectSourceIDs;
        string autoConnectArg;
        void findSourceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Returns true only for a connected result, which is stored in both the selected
            // device info and the context manager. A result that is not connected is removed from
            // the context manager. The return value stays true even if the user starts an update,
            // which disconnects the device.
            bool onAddedSource()
            {
                var ret = false;
                if (SearchResult.Status == HardwareConnectionStatus.Connected)
                {
                    sourceVM.SelectedDeviceInfo.CurrentHardwareResponse = SearchResult;
                    sourceVM.ContextManager.SourceResponse = SearchResult;
                    ret = true;

                    if (SearchResult.SupportsUpdate)
                    {
                        var devAvialStatus = SearchResult.DeviceUpdateAvailableStatus;
                        // Any reported status of 2.0 or more triggers the prompt, and that same
                        // status value is passed to InitiateUpdate.
                        if (devAvialStatus >= 2.0)
                        {
                            var messageTxt = string.Format("{1}{0}{2}{0}{3}", Environment.NewLine, "A new system update is available for the device:", SearchResult.QualifiedName, "Would you like to update?");
                            var titleTxt = "Update available";

                            if (UI_IUserInteraction.GetUserResponse(messageTxt, titleTxt, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                            {
                                SearchResult.InitiateUpdate(devAvialStatus);

                                sourceVM.DisconnectCurrent();

                                messageTxt = string.Format("{1}{0}{2}{0}{3}", Environment.NewLine, "The device is updating. Please wait about 3 minutes,", "or until the device IP address re-appears on the display", "before attempting to reconnect.");
                                titleTxt = "Updating device";
                                UI_IUserInteraction.ShowUserMessage(messageTxt, titleTxt, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                }
                else
                {
                    sourceVM.ContextManager.RemoveSource(this.SearchResult);
                }
                return ret;
            }

            sourceVM.Searching = true;
            Util.DoAllDrawEvents(this.Dispatcher);
            // Tries the IDs in order, skipping any without a licensed source. For each, the
            // argument is used as the COM port when the device is serial and the text parses, and
            // as the IP when it is a socket device. The loop stops at the first connected source.
            // Example: IDs [3, 7] with argument "5": a serial device 3 gets CommPort 5; if
            // AddSource returns null it waits 2000 ms and tries 7.
            if (autoConnectSourceIDs != null)
            {
                autoConnectConnected = false;
                for(int i=0; i<autoConnectSourceIDs.Count; i++)
                {
                    SourceInitObjectWrapper infoForConnect = sourceVM.LicensedSources.FirstOrDefault(sourceInit => sourceInit.SourceID == autoConnectSourceIDs[i]);
                    if (infoForConnect != null)
                    {
                        sourceVM.CurrentManufacturer = infoForConnect.Manufacture;
                        sourceVM.SelectedDeviceInfo = infoForConnect;

                        if (sourceVM.SelectedDeviceInfo.COMM && Int32.TryParse(autoConnectArg, out int commPort))
                        {
                            sourceVM.SelectedDeviceInfo.CommPort = commPort;
                        }
                        if (sourceVM.SelectedDeviceInfo.Socket)
                        {
                            sourceVM.SelectedDeviceInfo.IP = autoConnectArg;
                        }

                        SearchResult = sourceVM.ContextManager.AddSource(infoForConnect.SourceInit);
                        if (SearchResult != null)
                        {
                            // A result that exists but is not connected moves straight to the next
                            // ID with no wait.
                            autoConnectConnected = onAddedSource();
                            if (autoConnectConnected)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Don't sleep after last attempt or if the connection succeeds.
                            if (i < autoConnectSourceIDs.Count - 1)
                            {
                                Thread.Sleep(2000);
                            }
                        }
                    }
                }
            }
            else
            {
                // The manual path uses the sourceInit that DoConnect took from the selected device
                // before starting the worker.
                this.SearchResult = sourceVM.ContextManager.AddSource(this.sourceInit);
                if (this.SearchResult != null)
                {
                    onAddedSource();
                }
            }

            // Also cleared by the completion handler, which runs after this method returns.
            sourceVM.Searching = false;
        }

        /// <summary>
        /// Refreshes the COM port list each time the drop-down opens.
        /// </summary>
        private void ComportSelector_DropDownOpened(object sender, EventArgs e)
        {
            sourceVM.UpdateComPorts();
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            DoConnect();
        }

        /// <summary>
        /// The automatic path shows the connect argument and hides DLL errors for the run. The
        /// manual path saves the selected device's SourceInit and shows a waiting or searching
        /// text. In both paths a click while the worker is busy only changes the text.
        /// </summary>
        private void DoConnect()
        {
            if (autoConnectSourceIDs != null)
            {
                this.SearchingText.Text = Localizer.LOC("SOURCE_SEARCHING") + " Device: " + autoConnectArg;
                if (!this.findSourcewWorker.IsBusy)
                {
                    DllErrorHandler.ShowDllErrors = false;
                    this.findSourcewWorker.RunWorkerAsync();
                }
                return;
            }

            var selectedDev = sourceVM.SelectedDeviceInfo.SourceInit;
            this.sourceInit = selectedDev;
            string name = selectedDev.SourceInfo.Manufacture + " " + selectedDev.SourceInfo.Model;

            if (this.sourceInit.SourceInfo.Setup.WaitConnect)
            {
                // Uses the first IPv4 address of this machine's host name; if there is none, the
                // waiting text shows an empty address.
                IPAddress[] addr = Dns.GetHostAddresses(Dns.GetHostName());
                string ipAddr = "";
                foreach (IPAddress a in addr)
                {
                    if (a.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddr = a.ToString();
                        break;
                    }
                }
                this.SearchingText.Text = String.Format(Localizer.LOC("SOURCE_WAITING"), name, ipAddr, this.sourceInit.SourceInfo.Setup.Port);
            }
            else
            {
                this.SearchingText.Text = Localizer.LOC("SOURCE_SEARCHING") + " " + name;
            }
            if (!this.findSourcewWorker.IsBusy)
            {
                this.findSourcewWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Managed parts are released only when disposing. The surveyor is disposed from both
        /// Dispose and the finalizer, then nulled so it is not disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.sourceVM.PropertyChanged -= SourceVM_PropertyChanged;
                    findSourcewWorker.Dispose();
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
            // Do not change this code. Put implementation in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SourceFinder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Automatic connection starts when the window loads, so SetAutoConntect has to be called
        /// before the window is shown.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (autoConnect)
            {
                DoConnect();
            }
        }

        /// <summary>
        /// While a search runs, the close is cancelled and a connection cancel is requested; the
        /// worker's completion handler then decides whether the window closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (sourceVM.Searching)
            {
                e.Cancel = true;
                CancelConnect(null, new RoutedEventArgs());
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Selects the licensed source with this ID. isConnected reports whether its hardware is
        /// already connected, and stays false when no licensed source matches.
        /// </summary>
        public void PreSelectDevice(int sourceID, out bool isConnected)
        {
            isConnected = false;

            var infoForAuto = sourceVM.LicensedSources.FirstOrDefault(sourceInit => sourceInit.SourceID == sourceID);
            if (infoForAuto != null)
            {
                sourceVM.CurrentManufacturer = infoForAuto.Manufacture;
                sourceVM.SelectedDeviceInfo = infoForAuto;
                isConnected = infoForAuto.IsHardwareConnected;
            }
        }
        /// <summary>
        /// Only stores the IDs and argument; the worker turns them into devices when the connection
        /// starts.
        /// </summary>
        public void SetAutoConntect(List<int> sourceIDs, string connectArg)
        {
            this.autoConnect = true;
            this.autoConnectSourceIDs = sourceIDs;
            this.autoConnectArg = connectArg;
        }
        /// <summary>
        /// Selects the device now and applies the argument as COM port or IP, but leaves
        /// autoConnectSourceIDs unchanged, so the connection uses the manual path. With no match,
        /// autoConnect is still set and whatever device is already selected is used.
        /// </summary>
        public void SetAutoConntect(int sourceID, string connectArg)
        {
            this.autoConnect = true;
            var infoForAuto = sourceVM.LicensedSources.FirstOrDefault(sourceInit => sourceInit.SourceID == sourceID);
            if (infoForAuto != null)
            {
                sourceVM.SelectedDeviceInfo = infoForAuto;
                if (sourceVM.SelectedDeviceInfo.COMM && Int32.TryParse(connectArg, out int commPort))
                {
                    sourceVM.SelectedDeviceInfo.CommPort = commPort;
                }
                if (sourceVM.SelectedDeviceInfo.Socket)
                {
                    sourceVM.SelectedDeviceInfo.IP = connectArg;
                }
            }
        }

        /// <summary>
        /// Probes for devices with connectArg, passing 5000 as the FindDevices limit. If nothing is
        /// found, it falls back to the ID list. Otherwise it preselects the first host whose device
        /// type ID and port match a licensed source. If no host matches, autoConnect is not set and
        /// only the survey is restarted.
        /// </summary>
        public void SetAutoConntect(string connectArg, List<int> fallbackSourceIDs)
        {
            if (!this.clientSurveyor.FindDevices(connectArg, 5000))
            {
                SetAutoConntect(fallbackSourceIDs, connectArg);
            }
            else
            {
                foreach (var host in this.clientSurveyor.ClientsFound)
                {
                    var infoForAuto = sourceVM.LicensedSources.FirstOrDefault(sourceInit => sourceInit.DeviceTypeID == host.ID && sourceInit.SocketPort == host.Port);
                    if (infoForAuto != null)
                    {
                        SetAutoConntect(infoForAuto.SourceID, connectArg);
                        return;
                    }
                }
                UpdateUDPSurveyor();
            }
        }

        bool cancled=false;
        private void CancelConnect(object sender, RoutedEventArgs e)
        {
            // The flag is checked again inside the lock, so the cancel request and text change
            // happen once. The flag is never reset, so later cancels in the same window do
            // nothing.
            if (!cancled)
            {
                lock (this) // just incase
                {
                    if (!cancled)
                    {
                        this.sourceVM.ContextManager.CancelSourceConnect();
                        this.SearchingText.Text = Localizer.LOC("CANCELING");
                        cancled = true;
                    }
                }
            }
        }
    }
}
