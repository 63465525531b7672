/*
 * View model for choosing a source device in a child window. It shares SourceInitObjectWrapper's
 * static list of supported sources, filters that list by the current license, and keeps
 * SelectedDeviceInfo matched to the hardware target's source response. The constructor builds the
 * shared list if needed, then selects the current hardware, then computes LicensedSources. A
 * PropertyChanged subscription on the current hardware target re-runs the selection when its
 * SourceResponse changes, and Dispose removes that subscription.
 */
using Cal.CalIO;
using CalAppPlatform;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace CalUI
{
    public class SourceSettingsVM: HardwareVMBase
    {
        private SourceInitObjectWrapper _selectedDeviceInfo;

        public SourceSettingsVM(CalMAN_Workflow.ChildWindowBaseVM appContext) : base(appContext)
        {            
            // Must come before SelectCurrentHardware, which reads and indexes the shared list.
            InitSupportedSources();
            SelectCurrentHardware();

            LicensedSources = GetLicensedSources();

        }

        /// <summary>
        /// Keeps the SupportedSources order and includes a source only when the first license entry
        /// whose Key equals its SourceKey is Enabled. Sources with no entry are left out.
        /// </summary>
        private List<SourceInitObjectWrapper> GetLicensedSources()
        {
            var returnSources = new List<SourceInitObjectWrapper>();

            var licensedSources = CurrentLicense.CurrentPermissions.Sources;

            foreach(var tempSource in SupportedSources) 
            {
                var sourceLicense = licensedSources.LicensedSources.Values.FirstOrDefault(SourceLicense => SourceLicense.Key == tempSource.SourceInit.SourceKey);
                if (sourceLicense != null && sourceLicense.Enabled)
                {
                    returnSources.Add(tempSource);
                }
            }

            return returnSources;
        }

        private void InitSupportedSources()
        {
            //select first comm port, which will be the first available.
            int defaultCommPort = 0;
            if (CommPortsNoAuto.Count > 0)
                defaultCommPort = CommPortsNoAuto.First().Value;
            //else we don't have an active source, so we'll leave it at the SourceInitObjectWrappers per-source default

            //init window_sources.
            if (SourceInitObjectWrapper.SupportedSources == null)
            {
                // The default port takes effect only if this call builds the list. Once the list
                // exists, later view models reuse the existing wrappers and their ports.
                SourceInitObjectWrapper.InitSupportedSources(childWindowContext.TheConfigurationManager, childWindowContext.TheContextManager, defaultCommPort);
            }
        }

        public CalMAN_Workflow.CalAppContext MainAppContext
        {
            get
            {
                return this.childWindowContext.TheAppContext;
            }
        }

        public ConfigurationManager ConfigManager
        {
            get
            {
                return this.childWindowContext.TheConfigurationManager;
            }
        }

        public CalMAN_Workflow.ApplicationLicensing CurrentLicense
        {
            get
            {
                return childWindowContext.AppLicensing;
            }
        }

        public List<SourceInitObjectWrapper> LicensedSources { get; private set; }

        public List<SourceInitObjectWrapper> SupportedSources
        {
            get
            {
                return SourceInitObjectWrapper.SupportedSources;
            }
        }

        public SourceInitObjectWrapper SelectedDeviceInfo
        {
            get
            {
                return _selectedDeviceInfo;
            }
            set
            {
                // _selectedDeviceInfo is assigned before the hardware calls. If setting
                // HardwareTarget.SourceResponse leads back through HardwareTarget_PropertyChanged
                // to this setter with the same wrapper, the equality check makes that call a
                // no-op.
                if (_selectedDeviceInfo != value)
                {
                    _selectedDeviceInfo = value;

                    if (_selectedDeviceInfo != null)
                    {
                        // The response is looked up again on every selection, so the wrapper
                        // reflects the context manager's current state.
                        _selectedDeviceInfo.CurrentHardwareResponse = this.childWindowContext.TheContextManager.FindSource(_selectedDeviceInfo.SourceInit);

                        if (_selectedDeviceInfo.IsHardwareConnected)
                        {
                            // A connected selection becomes the target's source response.
                            HardwareTarget.SourceResponse = _selectedDeviceInfo.CurrentHardwareResponse;
                        }
                        else
                        {
                            // Exceptions while reading the ports or setting CommPort are
                            // swallowed, which leaves the previous port in place.
                            try
                            {
                                var currentCommPorts = CommPortsNoAuto;
                                if(currentCommPorts.Count > 0)
                                    _selectedDeviceInfo.CommPort = currentCommPorts.First().Value;
                            }
                            catch
                            {
                            }
                        }
                    }

                    OnPropertyChange("SelectedDeviceInfo");
                }
            }
        }


        public void DisconnectCurrent()
        {
            SourceHardwareResponse tempResponse = MainAppContext.TheContextManager.SourceResponse;

            // First throws InvalidOperationException if no supported source has the response's
            // SourceKey.
            var deviceInfo = SupportedSources.First(dev => dev.SourceInit.SourceKey == tempResponse.XMLInit.SourceKey);

            // The wrapper's response is cleared before the context manager drops the source.
            deviceInfo.CurrentHardwareResponse = null; 

            MainAppContext.TheContextManager.RemoveSource(tempResponse);
        }

        protected override void HardwareTargetSwitch(IHardwareConsumer oldHardwareTarget, IHardwareConsumer newHardwareTarget)
        {
            // Moves the subscription from the old target to the new one, so only the current
            // target triggers reselection.
            if (oldHardwareTarget != null)
            {
                oldHardwareTarget.PropertyChanged -= HardwareTarget_PropertyChanged;
            }

            if (newHardwareTarget != null)
            {
                newHardwareTarget.PropertyChanged += HardwareTarget_PropertyChanged;
            }

            base.HardwareTargetSwitch(oldHardwareTarget, newHardwareTarget);
        }

        protected void HardwareTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SourceResponse")
            {
                SelectCurrentHardware();
            }
        }

        protected void SelectCurrentHardware()
        {
            SourceInitObjectWrapper selSource = null;

            if (HardwareTarget != null && HardwareTarget.SourceResponse != null)
            {
                // Matches the source info objects with ==. When nothing matches or there is no
                // response, it falls back to the first supported source, which throws if the list
                // is empty.
                selSource = SupportedSources.FirstOrDefault(SourceInitObjectWrapper => SourceInitObjectWrapper.SourceInit.SourceInfo == HardwareTarget.SourceResponse.DeviceInfo);
            }

            if (selSource == null)
            {
                selSource = SupportedSources[0];
            }

            SelectedDeviceInfo = selSource;

        }

        protected void OnResolutionChange()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // disposedValue makes repeated calls no-ops, so the handler is detached at most once.
            if (!disposedValue)
            {
                if (HardwareTarget != null)
                {
                    HardwareTarget.PropertyChanged -= HardwareTarget_PropertyChanged;
                }

                //avoidance of code analysis warning https://msdn.microsoft.com/en-us/library/ms182268.aspx
                base.Dispose(disposing);

                disposedValue = true;
            }
        }
    }
}
