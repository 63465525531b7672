/*
 * Backs the meter search dialog. On construction it restores the last search state from the UI
 * preferences: which serial meter types are ticked, the COM port and the IP address. It exposes
 * these for binding and starts serial, IP or USB searches through the context manager. The serial
 * and manual-IP searches write the mask, port or address back to the preferences first, so the
 * next dialog opens with them. Changing the IP mode overwrites the address and raises the notices
 * for the properties derived from the mode.
 */
using CalAppPlatform;
using Cal.CalIO;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalUI
{
    public class MeterFinderVM : UI_ViewModelBase
    {
        /// <summary>
        /// Address that is put back whenever manual IP mode is chosen, and the starting value of
        /// _IpAddress.
        /// </summary>
        private static String defaultIpAddress = "192.168.0.1";
        private int selectedCommPort;
        private bool searching;
        
        private SerialMeterManufacturer[] _SerialMeters;
        private IP_MODE _IPMode;
        /// <summary>
        /// Every IP_MODE value, in the order Enum.GetValues returns them, which is by their
        /// underlying numeric value.
        /// </summary>
        private List<IP_MODE> _IPModes = Enum.GetValues(typeof(IP_MODE)).Cast<IP_MODE>().ToList();
        private string _IpAddress = defaultIpAddress;

        /// <summary>
        /// Passing -1 makes MFinder fall back to the search mask stored in the preferences.
        /// </summary>
        public MeterFinderVM(CalAppContext appContext) : base(appContext)
        {
            MFinder(-1);
        }

        public MeterFinderVM(CalAppContext appContext, int serialMask) : base(appContext)
        {
            MFinder(serialMask);
        }

        private void MFinder(int serialMask)
        {
            // The serial meter list is fixed at construction; later changes to the configuration
            // are not picked up here.
            _SerialMeters = MainAppContext.ConfigManager.SupportedSerialMeters.Select(meter => meter.Copy()).ToArray();

            int startMask;

            if (serialMask == -1)
            {
                startMask = MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterSearchMask;
            }
            else
            {
                startMask = serialMask;
            }
	    
	    int parsedMask;

            //restore last search state
            foreach (var meterType in SerialMeters)
            {
                // Each meter type's Value holds its mask bits as text, and a type is ticked when
                // all of its bits are set in startMask. Example: Value "4" with startMask 6 gives
                // 4 & 6 = 4, so it is ticked; Value "8" gives 0, so it is not. A Value that does
                // not parse leaves Enabled as it was.
                if (Int32.TryParse(meterType.Value, out parsedMask))
                {
                    meterType.Enabled = ( parsedMask & startMask) == parsedMask;
	        }
             }

	    var comPorts = MainAppContext.ConfigManager.SerialPorts(true);

            int initialCommPort = MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterComPortSearch;

            // The saved port is kept only if it is still listed. Otherwise the first listed port
            // is used, and with no ports selectedCommPort stays 0.
            if (comPorts.Values.Contains(initialCommPort))
            {
                SelectedCommPort = initialCommPort;
            }
            else if (comPorts.Count > 0)
            {
                try
                {
                    SelectedCommPort = comPorts.First().Value;
                }
                catch { }
            }

            // A blank saved address keeps the default address.
            if (!String.IsNullOrWhiteSpace(MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterIpAddress))
            {
                IpAddress = MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterIpAddress;
            }
        }

        /// <summary>
        /// Asks the configuration manager for the ports on every read, and UpdateComPorts raises
        /// the notice that makes a binding read them again.
        /// </summary>
        public Dictionary<string, int> CommPorts
        {
            get
            {
                return MainAppContext.ConfigManager.SerialPorts(true);
            }
        }

        public SerialMeterManufacturer[] SerialMeters
        {
            get
            {
                return _SerialMeters;
            }
        }

        public int SelectedCommPort
        {
            set
            {
                if (selectedCommPort != value)
                {
                    selectedCommPort = value;
                    OnPropertyChanged("SelectedCommPort");
                }
            }
            get
            {
                return selectedCommPort;
            }
        }

        public void UpdateComPorts()
        {
            OnPropertyChanged("CommPorts");
        }

        public Boolean ShowIpAddress
        {
            get
            {
                // Does not raise its own notice, so whoever toggles a meter's Enabled must call
                // UpdateShowIpAddress.
                return SerialMeters.Any(m => m.Enabled && m.UsesIPAddress);
            }
        }

        public void UpdateShowIpAddress()
        {
            OnPropertyChanged("ShowIpAddress");
        }

        public List<IP_MODE> IPModes
        {
            get
            {
                return _IPModes;
            }
        }

        public IP_MODE IPMode
        {
            get
            {
                return _IPMode;
            }
            set
            {
                // Notifies even when the value is the same. It then replaces IpAddress with the
                // default in manual mode and with an empty string in any other mode, so an address
                // typed before switching is lost.
                _IPMode = value;
                OnPropertyChanged("IPMode");
                OnPropertyChanged("IsManualIPMode");
                OnPropertyChanged("IsNotSearchIPMode");
                this.UpdateIPAddressByMode();
            }
        }

        private void UpdateIPAddressByMode()
        {
            if (IPMode == IP_MODE.MANUAL)
            {
                IpAddress = defaultIpAddress;
            }
            else
            {
                IpAddress = "";
            }
        }

        public Boolean IsManualIPMode {
            get
            {
                return IPMode == IP_MODE.MANUAL;

            }
        }
   
        public Boolean IsNotSearchIPMode 
        {
            get
            {
                // True in MANUAL mode and in every other mode except SEARCH.
                return IPMode != IP_MODE.SEARCH;
            }
        }

        public string IpAddress
        {
            get
            {
                return _IpAddress;
            }
            set
            {
                _IpAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        public Boolean Searching
        {
            set
            {
                if (searching != value)
                {
                    searching = value;
                    OnPropertyChanged("Searching");
                }
            }
            get
            {
                return searching;
            }
        }

        public void FindMeters(int mask)
        {
            // The mask and port are saved before the search is started, so they are kept even if
            // the search finds nothing.
            MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterSearchMask = mask;
            MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterComPortSearch = this.SelectedCommPort;
            MainAppContext.TheContextManager.GetMetersSerial(mask, SelectedCommPort);
        }

        public void FindMetersIpAddress(int mask)
        {
            // Outside manual mode this returns without saving or searching.
            if (IPMode == IP_MODE.MANUAL)
            {
                MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterSearchMask = mask;
                MainAppContext.CurrentAppSettings.UI_Preferences.LastMeterIpAddress = IpAddress;
                MainAppContext.TheContextManager.GetMetersIpAddress(mask, IpAddress);
            }
        }

        /// <summary>
        /// A USB search takes no mask and stores nothing in the preferences.
        /// </summary>
        public void FindMeters()
        {
            MainAppContext.TheContextManager.GetMetersUSB();
        }
    }
}
