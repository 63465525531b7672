/*
 * View model for choosing a signal source. It narrows the shared list of supported sources to
 * those enabled by the current license, groups them by manufacturer, and tracks the selected
 * source with its live hardware response. Choosing a manufacturer rebuilds the scoped list, which
 * moves the selection to its first entry when the old one falls outside it. The last selection is
 * kept in a static field so a later instance can restore it, and selecting a connected source
 * makes it the hardware target's source response.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32; //Registry

using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public class UI_SourceSettingsVM : UI_HardwareVMBase
    {
        #region Variables

        private string _CurrentManufacturer;
        private List<SourceInitObjectWrapper> _ScopedSources;
        private bool _Searching;
        /// <summary>
        /// Static, so the selection survives across instances; the SelectedDeviceInfo setter writes
        /// it whenever a non-null source is chosen.
        /// </summary>
        private static SourceInitObjectWrapper LastSourceDeviceInfo = null;

        #endregion

        #region Properties

        public List<SourceInitObjectWrapper> LicensedSources { get; private set; }
        public string[] Manufacturers { get; private set; }

        #endregion

        #region Constructor

        public UI_SourceSettingsVM(CalAppContext appContext)
            : base(appContext)
        {
            // Read before SelectCurrentHardware runs, because that call sets SelectedDeviceInfo
            // and overwrites the stored last selection.
            SourceInitObjectWrapper lastSelection = LastSourceDeviceInfo;
            InitSupportedSources();
            SelectCurrentHardware();
            // Must be set before CurrentManufacturer is assigned below, since that setter filters
            // LicensedSources.
            LicensedSources = GetLicensedSources();
            Manufacturers = LicensedSources.Select(source => source.Manufacture).Distinct().ToArray();
            // Sorted so the default manufacturer selected next is the alphabetically first one.
            Array.Sort(Manufacturers); 
            if (Manufacturers.Length > 0)
            {
                CurrentManufacturer = Manufacturers.First();
            }

            // The saved selection is restored only when it is still licensed. Its manufacturer is
            // set first so the scoped list contains it and the selection is not replaced by the
            // list's first entry.
            if (lastSelection != null && LicensedSources.Contains(lastSelection))
            {
                CurrentManufacturer = lastSelection.Manufacture;
                SelectedDeviceInfo = lastSelection;
            }
        }

        #endregion

        #region Methods

        public string CurrentManufacturer
        {
            get
            {
                return _CurrentManufacturer;
            }
            set
            {
                if (value != _CurrentManufacturer)
                {
                    _CurrentManufacturer = value;

                    // Sources of the chosen manufacturer sorted by name; assigning ScopedSources
                    // can change SelectedDeviceInfo.
                    ScopedSources = LicensedSources.Where(source => source.Manufacture == CurrentManufacturer).OrderBy(source => source.Name).ToList();

                    OnPropertyChanged("CurrentManufacturer");
                }
            }
        }

        public List<SourceInitObjectWrapper> ScopedSources
        {
            get
            {
                return _ScopedSources;
            }
            set
            {
                if (value != _ScopedSources)
                {
                    _ScopedSources = value;
                    OnPropertyChanged("ScopedSources");

                    // When the new list is empty the previous selection is kept, even though it is
                    // not in ScopedSources.
                    if (!ScopedSources.Contains(SelectedDeviceInfo) && ScopedSources.Count > 0)
                    {
                        SelectedDeviceInfo = ScopedSources[0];
                    }
                }
            }
        }

        private List<SourceInitObjectWrapper> GetLicensedSources()
        {
            var licensedSources = new List<SourceInitObjectWrapper>();
            SourceLicenses sourcelicenses = CurrentLicense.CurrentPermissions.Sources; 
            foreach (SourceInitObjectWrapper tempSource in SupportedSources)
            {
                // A source is kept only when a license with its key exists and is enabled. Sources
                // without a matching license are left out, and the order of SupportedSources is
                // preserved.
                SourceLicense testLicense = sourcelicenses.LicensedSources.Values.FirstOrDefault(SourceLicense => SourceLicense.Key == tempSource.SourceInit.SourceKey);
                if (testLicense != null && testLicense.Enabled)
                {
                    licensedSources.Add(tempSource);
                }
            }

            return licensedSources;
        }

        private void InitSupportedSources()
        {
            // Falls back to 0 when no non-auto COM port is listed.
            int defaultCommPort = 0;
            if (CommPortsNoAuto.Count > 0)
            {
                defaultCommPort = CommPortsNoAuto.First().Value;
            }

            // The shared source list is built only on the first call; later instances reuse it.
            if (SourceInitObjectWrapper.SupportedSources == null)
            {
                SourceInitObjectWrapper.InitSupportedSources(MainAppContext.ConfigManager, MainAppContext.TheContextManager, defaultCommPort);
            }
        }

        public ContextManager ContextManager
        {
            get
            {
                return MainAppContext.TheContextManager;
            }
        }

        public ConfigurationManager ConfigManager
        {
            get
            {
                return MainAppContext.ConfigManager;
            }
        }

        public ApplicationLicensing CurrentLicense
        {
            get
            {
                return MainAppContext.LicensedFeatures;
            }
        }

        public bool Searching
        {
            get
            {
                return _Searching;
            }
            set
            {
                if (value != _Searching)
                {
                    _Searching = value;
                    OnPropertyChanged("Searching");
                }
            }
        }

        public List<SourceInitObjectWrapper> SupportedSources
        {
            get
            {
                return SourceInitObjectWrapper.SupportedSources;
            }
        }

        private SourceInitObjectWrapper _selectedDeviceInfo;
        public SourceInitObjectWrapper SelectedDeviceInfo
        {
            get
            {
                return _selectedDeviceInfo;
            }
            set
            {
                if (_selectedDeviceInfo != value)
                {
                    // A null assignment leaves the selection unchanged but still raises the change
                    // notification.
                    if (value != null)
                    {
                        _selectedDeviceInfo = value;
                        // The response is looked up again on each selection, so
                        // IsHardwareConnected reflects the context manager's current state.
                        _selectedDeviceInfo.CurrentHardwareResponse = MainAppContext.TheContextManager.FindSource(_selectedDeviceInfo.SourceInit);

                        // A connected source becomes the hardware target's source. An unconnected
                        // one instead has its port reset to the first non-auto COM port, and any
                        // exception from that step is ignored.
                        if (_selectedDeviceInfo.IsHardwareConnected)
                        {
                            HardwareTarget.SourceResponse = _selectedDeviceInfo.CurrentHardwareResponse;
                        }
                        else
                        {
                            try
                            {
                                if (CommPortsNoAuto.Count > 0)
                                {
                                    _selectedDeviceInfo.CommPort = CommPortsNoAuto.First().Value;
                                }
                            }
                            catch { }
                        }
                        LastSourceDeviceInfo = value;
                       
                    }

                    OnPropertyChanged("SelectedDeviceInfo");
                }
            }
        }

        public void DisconnectCurrent()
        {
            SourceHardwareResponse toRemove = MainAppContext.TheContextManager.SourceResponse;
            // First throws InvalidOperationException if no supported source has the removed
            // response's source key.
            SourceInitObjectWrapper curDevice = SupportedSources.First(dev => dev.SourceInit.SourceKey == toRemove.XMLInit.SourceKey);
            curDevice.CurrentHardwareResponse = null;

            MainAppContext.TheContextManager.RemoveSource(toRemove);
            // The global source becomes the last remaining connected response, or null when none
            // is left.
            MainAppContext.GlobalHardware.SourceResponse = MainAppContext.TheContextManager.ConnectedSourceResponses.LastOrDefault();

        }

        protected void SelectCurrentHardware()
        {
            SourceInitObjectWrapper foundSource = null;

            if (HardwareTarget != null && HardwareTarget.SourceResponse != null)
            {
                // Compares the target's device info with each supported source's info using ==.
                foundSource = SupportedSources.FirstOrDefault(SourceInitObjectWrapper => SourceInitObjectWrapper.SourceInit.SourceInfo == HardwareTarget.SourceResponse.DeviceInfo);
            }

            if (foundSource == null)
            {
                // With no match the first supported source is chosen; the list indexer throws when
                // no sources are supported.
                foundSource = SupportedSources[0];
            }

            SelectedDeviceInfo = foundSource;

        }

        protected void OnResolutionChange()
        {

        }

        #endregion
    }
}
