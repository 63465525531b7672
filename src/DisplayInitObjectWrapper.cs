/*
 * Wraps one display's init object for data binding, exposing its connection settings and detected
 * hardware state as properties that raise PropertyChanged. A shared, lazily built list holds one
 * wrapper per configured display, each paired with the hardware response the context manager finds
 * for it. On construction the init object's connection flags become the list of available methods.
 * The first method is chosen, and the flags are rewritten so only the chosen one stays set. Later
 * changes to CurrentConnectionMethod repeat that rewrite, and a new hardware response re-notifies
 * every property derived from it.
 */
using System.Collections.Generic;
using System.Linq;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public class DisplayInitObjectWrapper : System.ComponentModel.INotifyPropertyChanged
    {
        #region Locals

        /// <summary>
        /// Guards the one-time build of _SupportedDisplays; it is static, so every caller shares
        /// the same lock.
        /// </summary>
        private readonly static object InitLocker = new object();
        /// <summary>
        /// The constructor sets this field and displayInitObject to the same object, so the flag
        /// writes in UpdateConnectionMethod change what SetConnectionMethod reads through this
        /// field.
        /// </summary>
        private DisplayInitObject nativeInitObject;
        private DisplayInitObject displayInitObject;
        /// <summary>
        /// Null when no matching hardware response is known; the CurrentHardwareResponse setter
        /// keeps only responses built from this display's device info.
        /// </summary>
        protected DisplayHardwareResponse _CurrentHardwareResponse;
        private ConnectionMethod _CurrentConnectionMethod;
        /// <summary>
        /// Starts as an empty array so readers do not get null before SetConnectionMethod replaces
        /// it.
        /// </summary>
        private ConnectionMethod[] _AvailableConnectionMethods = new ConnectionMethod[0];
        /// <summary>
        /// Null until InitSupportedDisplays runs, so SupportedDisplays returns null before then.
        /// </summary>
        protected static List<DisplayInitObjectWrapper> _SupportedDisplays = null;

        public DisplayInitObjectWrapper(DisplayInitObject dio, int defaultCommPort)
        {
            nativeInitObject = dio;
            displayInitObject = dio;

            // The default port is written onto the shared init object before the connection method
            // is chosen.
            this.displayInitObject.CommPort = defaultCommPort;

            // Runs after both fields are assigned, because it reads the init object's flags and
            // then rewrites them.
            SetConnectionMethod();
        }

        public static List<DisplayInitObjectWrapper> SupportedDisplays { get { return _SupportedDisplays; } }

        /// <summary>
        /// Builds the shared list once using double-checked locking: the outer null test skips the
        /// lock on later calls, and the inner one stops a thread that waited on the lock from
        /// building it again. Calls after the first ignore their arguments.
        /// </summary>
        public static void InitSupportedDisplays(ConfigurationManager configManager, ContextManager contextManager, int defaultCommPort)
        {
            if (_SupportedDisplays == null)
            {
                lock (InitLocker)
                {
                    if (_SupportedDisplays == null)
                    {
                        _SupportedDisplays = new List<DisplayInitObjectWrapper>();
                        foreach (DisplayDeviceInfo display in configManager.SupportedDisplays.Values)
                        {
                            // Each configured display gets a new init object built from its key
                            // and device info. Its current hardware response is then looked up,
                            // and the setter turns a response not based on this display's info
                            // into null.
                            var d = new DisplayInitObjectWrapper(new DisplayInitObject(display.Key, 1, display), defaultCommPort);
                            d.CurrentHardwareResponse = contextManager.FindDisplay(d.DisplayInitObject);
                            _SupportedDisplays.Add(d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the set flags in the fixed order IR, EasyRGB, Comm, Socket, so when IR and Comm
        /// are both set, IR becomes the current method.
        /// </summary>
        private void SetConnectionMethod()
        {
            List<ConnectionMethod> methods = new List<ConnectionMethod>();
            if (this.nativeInitObject.IR)
            {
                methods.Add(ConnectionMethod.IR);
            }
            if (this.nativeInitObject.EXE)
            {
                methods.Add(ConnectionMethod.EasyRGB);
            }
            if (this.nativeInitObject.COMM)
            {
                methods.Add(ConnectionMethod.Comm);
            }
            if (this.nativeInitObject.Socket)
            {
                methods.Add(ConnectionMethod.Socket);
            }

            if (methods.Count > 0)
            {
                this.AvailableConnectionMethods = methods.ToArray();
            }
            else
            {
                // With no flag set, a one-element array of the enum's default value is used, so
                // the list is never empty and FirstOrDefault below still returns that entry.
                this.AvailableConnectionMethods = new ConnectionMethod[1];
            }

            this.CurrentConnectionMethod = this.AvailableConnectionMethods.FirstOrDefault();
            // Called explicitly because the setter skips UpdateConnectionMethod when the chosen
            // value equals the field's initial default, which would leave several flags set.
            this.UpdateConnectionMethod();
        }

        #endregion

        #region Properties

        public DisplayHardwareResponse CurrentHardwareResponse
        {
            get
            {
                return _CurrentHardwareResponse;
            }
            set
            {
                if (_CurrentHardwareResponse != value)
                {           
                    // A response built from another display's device info is replaced by null, so
                    // the stored response either matches this display or is absent.
                    if (value != null)
                    {
                        if (!value.BasedOnDeviceInfo(DisplayInitObject.DisplayInfo))
                        {
                            value = null;
                        }
                    }

                    _CurrentHardwareResponse = value;

                    // Every property computed from the response is notified, since bindings
                    // otherwise would not know their values changed.
                    NotifyPropertyChanged("MemoriesAvailable");
                    NotifyPropertyChanged("DataPointsAvailable");
                    NotifyPropertyChanged("IsHardwareConnected");
                    NotifyPropertyChanged("CurrentHardwareResponse");
                    NotifyPropertyChanged("Unlicensed");
                }
            }
        }

        public string Name { get { return this.displayInitObject.DisplayInfo.Model; } }
        public string Manufacture { get { return this.displayInitObject.DisplayInfo.Manufacture; } }
        public int DisplayID { get { return this.displayInitObject.DisplayInfo.Value; } }

        public bool IsHardwareConnected
        {
            get
            {
                if (CurrentHardwareResponse == null)
                    return false;

                // Any status other than Disconnected counts as connected, Unlicensed included.
                return CurrentHardwareResponse.Status != HardwareConnectionStatus.Disconnected;
            }
        }

        public bool Unlicensed
        {
            get
            {
                if (this.CurrentHardwareResponse == null)
                    return false;

                // An Unlicensed response also makes IsHardwareConnected true, so both can be true
                // together.
                return CurrentHardwareResponse.Status == HardwareConnectionStatus.Unlicensed;
            }
        }

        public DisplayInitObject DisplayInitObject
        {
            get { return this.displayInitObject; }

        }

        public ConnectionMethod[] AvailableConnectionMethods
        {
            get
            {
                return _AvailableConnectionMethods;
            }
            set
            {
                // Compares array references, so assigning a new array with the same contents still
                // notifies.
                if (this._AvailableConnectionMethods != value)
                {
                    this._AvailableConnectionMethods = value;
                    NotifyPropertyChanged("AvailableConnectionMethods");
                }
            }
        }

        public ConnectionMethod CurrentConnectionMethod
        {
            get
            {
                return _CurrentConnectionMethod;
            }
            set
            {
                if (_CurrentConnectionMethod != value)
                {
                    _CurrentConnectionMethod = value;

                    NotifyPropertyChanged("CurrentConnectionMethod");

                    // Keeps the init object's connection flags in step with the newly chosen
                    // method.
                    this.UpdateConnectionMethod();
                }
            }
        }

        /// <summary>
        /// Sets each flag true only when it matches CurrentConnectionMethod, so at most one of IR,
        /// COMM, EXE and Socket stays true.
        /// </summary>
        private void UpdateConnectionMethod()
        {
            this.displayInitObject.IR = CurrentConnectionMethod == ConnectionMethod.IR;
            this.displayInitObject.COMM = CurrentConnectionMethod == ConnectionMethod.Comm;
            this.displayInitObject.EXE = CurrentConnectionMethod == ConnectionMethod.EasyRGB;
            this.displayInitObject.Socket = CurrentConnectionMethod == ConnectionMethod.Socket;
        }

        public bool COMM /// Are we using commport for connection.
        {
            get { return this.displayInitObject.COMM; }

        }

        public int CommPort
        {
            get { return this.displayInitObject.CommPort; }
            // Notifies on every assignment, even when the port is unchanged.
            set
            {
                this.displayInitObject.CommPort = value;
                NotifyPropertyChanged("CommPort");
            }
        }

        public bool Addressable
        {
            get { return this.displayInitObject.Addressable; }
        }

        /// <summary>
        ///  Group number for the Autoprobe Addressable displays
        /// </summary>
        public int CommGroup
        {
            get
            {
                return this.displayInitObject.CommGroup;
            }
            set
            {
                if (this.displayInitObject.CommGroup != value)
                {
                    this.displayInitObject.CommGroup = value;
                    NotifyPropertyChanged("CommGroup");
                }
            }
        }

        /// <summary>
        /// ID number for the Autoprobe Addressable displays
        /// </summary>
        public int CommID
        {
            get 
            {
                return this.displayInitObject.CommID; 
            }
            set
            {
                if (this.displayInitObject.CommID != value)
                {
                    this.displayInitObject.CommID = value;
                    NotifyPropertyChanged("CommID");
                }
            }
        }

        public bool Socket /// Are we using socket comm for connection.
        {
            get { return this.displayInitObject.Socket; }
        }

        public int SocketPort /// What port is the socket using.
        {
            get { return this.displayInitObject.SocketPort; }
        }

        public bool SupportsCalmanDiscovery /// Calman Discovery is supported for this display
        {
            get { return this.displayInitObject.SupportsCalmanDiscovery; }
        }

        public bool EnableUniformityGrid /// Enable unformity gridding
        {
            get { return this.displayInitObject.DisplayInfo.Setup.EnableUniformityGrid; }
        }

        public int GridX  /// The number of columns in the uniformity grid.
        {
            get { return this.displayInitObject.DisplayInfo.Setup.GridX; }
            // Setting either dimension sets both to the same value, so the grid stays square:
            // assigning GridX = 4 leaves GridX and GridY both 4.
            set
            {
                this.displayInitObject.DisplayInfo.Setup.GridX = value;
                NotifyPropertyChanged("GridX");
                this.displayInitObject.DisplayInfo.Setup.GridY = value;
                NotifyPropertyChanged("GridY");
            }
        }

        public int GridY  /// The number of rows in the uniformity grid.
        {
            get { return this.displayInitObject.DisplayInfo.Setup.GridY; }
            set
            {
                // Same as the GridX setter: both dimensions receive the value and both are
                // notified.
                this.displayInitObject.DisplayInfo.Setup.GridX = value;
                NotifyPropertyChanged("GridX");
                this.displayInitObject.DisplayInfo.Setup.GridY = value;
                NotifyPropertyChanged("GridY");
            }
        }

        public string IP /// IP address, whether static or optained from discover.
        {
            get { return this.displayInitObject.IP; }
            set
            {
                this.displayInitObject.IP = value;
                NotifyPropertyChanged("IP");
            }
        }


        public string Notes /// Notes provided at runtime
        {
            get { return this.displayInitObject.Notes; }
        }

        public bool IR /// Are we using IR for connection.
        {
            get { return this.displayInitObject.IR; }
        }

        public DatapointSetDescription[] DataPointsAvailable
        {
            get
            {
                // Without a hardware response the list carried by the init object is returned
                // instead.
                if (CurrentHardwareResponse == null)
                    return displayInitObject.DataPointsAvailable;

                return CurrentHardwareResponse.DataPointsAvailable;
            }
        }

        public ObservableRangeCollection<MemorySetting> MemoriesAvailable
        {
            get
            {
                // In this case a new collection object is constructed on each read, so repeated
                // reads do not return the same instance.
                if (CurrentHardwareResponse == null)
                    return new ObservableRangeCollection<MemorySetting>(displayInitObject.MemoriesAvailable);

                return CurrentHardwareResponse.MemoriesAvailable;
            }
        }

        /// <summary>
        /// Lets callers raise a MemoriesAvailable notification without replacing
        /// CurrentHardwareResponse, so bindings read the property again.
        /// </summary>
        public void UpdateMemoriesAvailable()
        {
            NotifyPropertyChanged("MemoriesAvailable");
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            // The handler is null when no listener is attached, and the check avoids invoking a
            // null delegate.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }
        #endregion
    }
}
