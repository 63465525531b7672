/*
 * Bindable wrapper around one SourceInitObject that also tracks the SourceHardwareResponse matched
 * to it, raising PropertyChanged for values that depend on either. A static list of wrappers, one
 * per device in the configuration manager's supported sources, is built once and shared, and each
 * wrapper starts with whatever response the context manager finds for it. On construction, the
 * object's IR, EXE, COMM and Socket flags are read into AvailableConnectionMethods; after that,
 * those flags only mirror CurrentConnectionMethod. Delay and PlayerID are kept in step between the
 * init object and a live response.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Cal.CalIO;
using CalAppPlatform;
using Color = System.Windows.Media.Color;

namespace CalUI
{
    public class SourceInitObjectWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped init object. Every passthrough property reads or writes it directly, so
        /// setter changes land in the object itself.
        /// </summary>
        private SourceInitObject sourceInitObject;
        /// <summary>
        /// Null when no response is matched. Otherwise its DeviceInfo.Value equals this source's
        /// SourceInfo.Value, because the setter enforces that.
        /// </summary>
        protected SourceHardwareResponse _CurrentHardwareResponse;
        private ConnectionMethod _CurrentConnectionMethod;
        /// <summary>
        /// Player ID held on the wrapper so it outlasts response changes. It is copied onto DVD
        /// responses when they are assigned.
        /// </summary>
        private int _PlayerID;

        public SourceHardwareResponse CurrentHardwareResponse
        {
            get
            {
                return _CurrentHardwareResponse;
            }
            set
            {
                // Acts only on a different value, so reassigning the same response raises no
                // events.
                if (_CurrentHardwareResponse != value)
                {
                    if (value != null)
                    {
                        // A response for another device is replaced by null, leaving the wrapper
                        // disconnected. For example, a response with DeviceInfo.Value 12 offered
                        // to source 7 stores null.
                        if (sourceInitObject.SourceInfo.Value != value.DeviceInfo.Value)
                        {
                            value = null;
                        }
                        else if (sourceInitObject.DVD)
                        {
                            // For DVD sources, the wrapper's PlayerID overrides the one on the
                            // response.
                            value.PlayerID = _PlayerID;
                        }
                    }
                    _CurrentHardwareResponse = value;
                    // These three derived properties read the response, so they are raised
                    // alongside it.
                    NotifyPropertyChanged("IsHardwareConnected");
                    NotifyPropertyChanged("CurrentHardwareResponse");
                    NotifyPropertyChanged("Unlicensed");
                    NotifyPropertyChanged("IsIR");
                }
            }
        }

        public bool IsSimulated
        {
            get
            {
                // True only when SourceInfo.Value, the same number SourceID returns, is 61.
                return sourceInitObject.SourceInfo.Value == 61;
            }

        }

        public bool IsHardwareConnected
        {
            get
            {
                // No response means not connected. Any status other than Disconnected, including
                // Unlicensed, counts as connected.
                if (_CurrentHardwareResponse == null) return false;
                return _CurrentHardwareResponse.Status != HardwareConnectionStatus.Disconnected;
            }
        }

        public bool Unlicensed
        {
            get
            {
                return _CurrentHardwareResponse != null && _CurrentHardwareResponse.Status == HardwareConnectionStatus.Unlicensed;
            }
        }


        /// <summary>
        /// Overwrites the passed object's CommPort with the given default, then derives the
        /// connection methods from its flags. Both steps change the object that was passed in.
        /// </summary>
        public SourceInitObjectWrapper(SourceInitObject sio, int defaultCommPort)
        {
            sourceInitObject = sio;
            sourceInitObject.CommPort = defaultCommPort;
            SetConnectionMethod();
        }

        /// <summary>
        /// Guards the one-time build of _SupportedSources in InitSupportedSources.
        /// </summary>
        private static object InitLocker = new object();
        protected static List<SourceInitObjectWrapper> _SupportedSources = null;

        public static List<SourceInitObjectWrapper> SupportedSources
        {
            get
            {
                return _SupportedSources;
            }
        }

        /// <summary>
        /// Builds the shared list only on the first call; later calls return without using their
        /// arguments. The outer null check skips the lock once the list exists, and the inner check
        /// stops a thread that waited on the lock from building it a second time.
        /// </summary>
        public static void InitSupportedSources(ConfigurationManager configManager, ContextManager contextManager, int defaultCommPort)
        {
            if (_SupportedSources == null)
            {
                lock (InitLocker)
                {
                    if (_SupportedSources == null)
                    {
                        _SupportedSources = new List<SourceInitObjectWrapper>();
                        foreach (SourceDeviceInfo tempDevice in configManager.SupportedSources.Values)
                        {
                            SourceInitObjectWrapper sioWrapper = new SourceInitObjectWrapper(new SourceInitObject(tempDevice.Key, 1, tempDevice), defaultCommPort);
                            // Assigning through the setter means a response for another device is
                            // dropped and DVD player IDs are applied.
                            sioWrapper.CurrentHardwareResponse = contextManager.FindSource(sioWrapper.SourceInit);
                            _SupportedSources.Add(sioWrapper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stays empty until SetConnectionMethod runs in the constructor.
        /// </summary>
        private ConnectionMethod[] _AvailableConnectionMethods = new ConnectionMethod[0];

        /// <summary>
        /// Must run while the init object's flags still describe every method the source supports,
        /// because UpdateConnectionMethod at the end clears all flags except the chosen one.
        /// </summary>
        private void SetConnectionMethod()
        {
            List<ConnectionMethod> lstConnectionMethods = new List<ConnectionMethod>();
            // The add order IR, Exe, COM, Socket decides the default. For example, with IR and
            // COMM set, the list is [IR, COM] and IR becomes current.
            if (this.sourceInitObject.IR) lstConnectionMethods.Add(ConnectionMethod.IR);
            if (this.sourceInitObject.EXE) lstConnectionMethods.Add(ConnectionMethod.Exe);
            if (this.sourceInitObject.COMM) lstConnectionMethods.Add(ConnectionMethod.COM);
            if (this.sourceInitObject.Socket) lstConnectionMethods.Add(ConnectionMethod.Socket);
            if (lstConnectionMethods.Count > 0) this.AvailableConnectionMethods = lstConnectionMethods.ToArray();
            else AvailableConnectionMethods = new ConnectionMethod[1];
            this.CurrentConnectionMethod = this.AvailableConnectionMethods.FirstOrDefault();
            // Called explicitly because the setter updates the flags only on a change, and the
            // chosen method may equal the field's initial default value.
            this.UpdateConnectionMethod();
        }

        public int SourceID
        {
            get
            {
                return sourceInitObject.SourceInfo.Value;
            }
        }

        public SourceInitObject SourceInit
        {
            get
            {
                return sourceInitObject;
            }
        }

        public ConnectionMethod[] AvailableConnectionMethods
        {
            get
            {
                return _AvailableConnectionMethods;
            }
            set
            {
                // This is a reference comparison, so a new array with the same contents still
                // raises a change.
                if (_AvailableConnectionMethods != value)
                {
                    _AvailableConnectionMethods = value;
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
                    // Keeps the init object's flags in step with the selection whenever it
                    // changes.
                    this.UpdateConnectionMethod();
                }
            }
        }

        private void UpdateConnectionMethod()
        {
            // Each flag becomes true only if it matches CurrentConnectionMethod. After this, the
            // flags no longer show the other methods the source supports.
            this.sourceInitObject.IR = this.CurrentConnectionMethod == ConnectionMethod.IR;
            this.sourceInitObject.COMM = this.CurrentConnectionMethod == ConnectionMethod.COM;
            this.sourceInitObject.EXE = this.CurrentConnectionMethod == ConnectionMethod.Exe;
            this.sourceInitObject.Socket = this.CurrentConnectionMethod == ConnectionMethod.Socket;

        }

        public string Manufacture
        {
            get
            {
                return sourceInitObject.SourceInfo.Manufacture;
            }
        }

        public string Name
        {
            get
            {
                return sourceInitObject.SourceInfo.Model;
            }
        }

        public string Notes
        {
            get
            {
                return sourceInitObject.SourceInfo.Setup.Notes;
            }
        }

        public bool COMM
        {
            get
            {
                return sourceInitObject.COMM;
            }
        }

        public int CommPort
        {
            get
            {
                return sourceInitObject.CommPort;
            }
            // Unlike CommGroup and CommID, this setter writes and notifies even when the value is
            // unchanged.
            set
            {
                sourceInitObject.CommPort = value;
                NotifyPropertyChanged("CommPort");
            }
        }


        public bool SupportsUpdate
        {
            get
            {
                return sourceInitObject.SupportsUpdate;
            }

        }

        public bool SupportsCalmanDiscovery
        {
            get
            {
                return sourceInitObject.SupportsCalmanDiscovery;
            }
        }

        public int PlayerID
        {
            get
            {
                return _PlayerID;
            }
            set
            {
                // playerID is the response's player ID when a response exists, otherwise the
                // stored one, so the second test in the condition only matters when there is a
                // response.
                int playerID;
                if (CurrentHardwareResponse != null)
                {
                    playerID = _CurrentHardwareResponse.PlayerID;
                }
                else
                {
                    playerID = _PlayerID;
                }
                // Also runs when the response has drifted from the stored value. For example, with
                // stored 2 and response 3, setting 2 still writes 2 to the response and notifies.
                if (_PlayerID != value || playerID != _PlayerID)
                {
                    _PlayerID = value;
                    if (CurrentHardwareResponse != null)
                    {
                        CurrentHardwareResponse.PlayerID = value;
                    }
                    NotifyPropertyChanged("PlayerID");
                    NotifyPropertyChanged("IsIR");
                }
            }
        }

        public double Delay
        {
            get
            {
                // The stored delay is shown unless a response exists and is Connected, in which
                // case the response's delay is shown instead.
                if (_CurrentHardwareResponse == null) return sourceInitObject.Delay;
                if (_CurrentHardwareResponse.Status != HardwareConnectionStatus.Connected) return sourceInitObject.Delay;

                return _CurrentHardwareResponse.Delay;
            }
            set
            {
                // Without a response, only the init object is updated. With one, the response gets
                // the value only when Connected, while the init object always does, which matches
                // the source the getter reads from.
                if (_CurrentHardwareResponse == null) sourceInitObject.Delay = value;
                else
                {
                    if (_CurrentHardwareResponse.Status == HardwareConnectionStatus.Connected)
                    {
                        _CurrentHardwareResponse.Delay = value;
                    }

                    sourceInitObject.Delay = value;
                }
                NotifyPropertyChanged("Delay");
            }
        }

        public int DeviceTypeID
        {
            get
            {
                return sourceInitObject.DeviceTypeID;
            }
        }

        public bool Socket
        {
            get
            {
                return sourceInitObject.Socket;
            }
        }

        public int SocketPort
        {
            get
            {
                return sourceInitObject.SocketPort;
            }
        }

        public string IP
        {
            get
            {
                return sourceInitObject.IP;
            }
            set
            {
                sourceInitObject.IP = value;
                NotifyPropertyChanged("IP");
            }
        }

        public bool IR
        {
            get
            {
                return sourceInitObject.IR;
            }
        }

        public bool Addressable
        {
            get
            {
                return sourceInitObject.Addressable;
            }
        }

        public int CommGroup
        {
            get
            {
                return sourceInitObject.CommGroup;
            }
            set
            {
                if (sourceInitObject.CommGroup != value)
                {
                    sourceInitObject.CommGroup = value;
                    NotifyPropertyChanged("CommGroup");
                }
            }
        }

        public int CommID
        {
            get
            {
                return sourceInitObject.CommID;
            }
            set
            {
                if (sourceInitObject.CommID != value)
                {
                    sourceInitObject.CommID = value;
                    NotifyPropertyChanged("CommID");
                }
            }
        }

        public bool IsDVD
        {
            get
            {
                return sourceInitObject.DVD;
            }
        }

        public bool IsIR
        {
            get
            {
                // Reads the response's IsIR, not the init object's IR flag that the IR property
                // exposes, and returns false when there is no response.
                if (CurrentHardwareResponse == null)
                {
                    return false;
                }
                return CurrentHardwareResponse.IsIR;
            }
        }

        public bool SyncCapable
        {
            get
            {
                // A source can resync only if its setup carries non-empty Resync text, which
                // ResyncMessage returns unchanged.
                return !string.IsNullOrEmpty(sourceInitObject.SourceInfo.Setup.Resync);
            }
        }

        public bool SyncReady
        {
            get
            {
                // Ready only when the source is sync-capable and the response is exactly
                // Connected. An Unlicensed response counts for IsHardwareConnected but not here.
                return _CurrentHardwareResponse != null && _CurrentHardwareResponse.Status == HardwareConnectionStatus.Connected && this.SyncCapable;
            }
        }

        public string ResyncMessage
        {
            get
            {
                return sourceInitObject.SourceInfo.Setup.Resync;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // Skips raising when there are no subscribers, because invoking a null delegate would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }

}
