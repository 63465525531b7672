/*
 * Holds the display settings view model. It lists the supported displays, tracks the selected one
 * and keeps that selection in step with the hardware target's display response. The constructor
 * fills the shared static display list if no instance has done so yet, then selects the display
 * behind the current response. Selecting a device fills in a missing COM port, fetches any
 * response the context manager already holds for it, and pushes a connected response to the
 * hardware target. A change of the target's DisplayResponse reselects, and ReInitDisplay
 * reinitialises the connected display on a worker while IsCalibrationResetting is true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CalAppPlatform;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    public class DisplaySettingsVM : HardwareVMBase
    {
        #region constructor

        public DisplaySettingsVM(ChildWindowBaseVM appContext)
            : base(appContext)
        {
            InitSupportedDisplays();
            SelectCurrentHardware();
        }

        private void InitSupportedDisplays()
        {
            // Stays 0 when no COM ports exist.
            int firstPort = 0;
            if (CommPortsNoAuto.Count > 0)
                firstPort = CommPortsNoAuto.First().Value;

            // The list is static, so only the first instance's context and first port are used;
            // later instances reuse the existing list.
            if (DisplayInitObjectWrapper.SupportedDisplays == null)
                DisplayInitObjectWrapper.InitSupportedDisplays(childWindowContext.TheConfigurationManager, childWindowContext.TheContextManager, firstPort);
        }

        #endregion

        #region private members

        private DisplayInitObjectWrapper _selectedDeviceInfo;

        private bool _IsCalibrationResetting;

        #endregion

        #region public members

        public ConfigurationManager ConfigManager { get { return childWindowContext.TheConfigurationManager; } }

        public ContextManager ContextManager { get { return childWindowContext.TheContextManager; } }

        public CalAppContext CurrentAppContext { get { return childWindowContext.TheAppContext; } } 

        public ApplicationLicensing CurrentLicense { get { return childWindowContext.AppLicensing; } }

        public List<DisplayInitObjectWrapper> SupportedDisplays { get { return DisplayInitObjectWrapper.SupportedDisplays; } }
        public DisplayInitObjectWrapper SelectedDeviceInfo
        {
            get { return _selectedDeviceInfo; }
            set
            {
                // Assigning the current value again does nothing and raises no notification, which
                // also ends a reselect that lands on the same wrapper.
                if (_selectedDeviceInfo != value)
                {
                    _selectedDeviceInfo = value;
                    if (_selectedDeviceInfo != null)
                    {
                        // A CommPort of 0 is treated as unset and replaced by the first available
                        // port, when there is one.
                        if (_selectedDeviceInfo.CommPort == 0 && CommPortsNoAuto.Count > 0)
                            _selectedDeviceInfo.CommPort = CommPortsNoAuto.First().Value;

                        // Selecting a display that is already connected therefore shows its
                        // existing response instead of a blank state.
                        _selectedDeviceInfo.CurrentHardwareResponse = childWindowContext.TheContextManager.FindDisplay(_selectedDeviceInfo.DisplayInitObject);
                        if (_selectedDeviceInfo.IsHardwareConnected)
                            HardwareTarget.DisplayResponse = _selectedDeviceInfo.CurrentHardwareResponse;
                    }
                    OnPropertyChange("SelectedDeviceInfo");
                }
            }
        }

        #endregion

        #region public methods

        public void DisconnectCurrent()
        {
            DisplayHardwareResponse tempResponse = childWindowContext.TheAppContext.TheContextManager.DisplayResponse;

            // First throws if no supported display has the active response's key. The wrapper's
            // response is cleared before the display is removed from the context manager.
            var dev = SupportedDisplays.First(d => d.DisplayInitObject.DisplayKey == tempResponse.XMLInit.DisplayKey);
            dev.CurrentHardwareResponse = null;

            childWindowContext.TheAppContext.TheContextManager.RemoveDisplay(tempResponse);
        }

        public void ReInitDisplay()
        {
            if (SelectedDeviceInfo.IsHardwareConnected)
            {
                // Set before the worker starts, so the UI sees the reset from the moment this is
                // called.
                IsCalibrationResetting = true;
                //BackgroundWorker is being used instead of Task because we need to set the boolean to false once calibration is complete
                using (BackgroundWorker resetCalWorker = new BackgroundWorker())
                {
                    resetCalWorker.DoWork += resetCalWorker_DoWork;
                    resetCalWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread; IsCalibrationResetting stays true until InitDisplay returns
        /// or throws.
        /// </summary>
        private void resetCalWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                SelectedDeviceInfo.CurrentHardwareResponse.InitDisplay();
            }
            finally
            {
                IsCalibrationResetting = false;
            }
        }

        #endregion

        #region protected methods

        protected override void HardwareTargetSwitch(IHardwareConsumer oldHardwareTarget, IHardwareConsumer newHardwareTarget)
        {
            // Moves the subscription from the old target to the new one, so only the current
            // target's DisplayResponse changes trigger a reselect; either side may be null.
            if (oldHardwareTarget != null)
                oldHardwareTarget.PropertyChanged -= HardwareTarget_PropertyChanged;
            if (newHardwareTarget != null)
                newHardwareTarget.PropertyChanged += HardwareTarget_PropertyChanged;
            base.HardwareTargetSwitch(oldHardwareTarget, newHardwareTarget);
        }

        protected void HardwareTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayResponse")
                SelectCurrentHardware();
        }

        /// <summary>
        /// Selects the supported display the current response is based on, or the first supported
        /// display when there is none or none matches; the list must not be empty.
        /// </summary>
        protected void SelectCurrentHardware()
        {
            // With no response every element fails the test, which leads to the first-display
            // fallback.
            DisplayInitObjectWrapper current = SupportedDisplays.FirstOrDefault(DisplayInitObjectWrapper => HardwareTarget.DisplayResponse != null &&
                HardwareTarget.DisplayResponse.BasedOnDeviceInfo(DisplayInitObjectWrapper.DisplayInitObject.DisplayInfo));
            if (current != null)
                SelectedDeviceInfo = current;
            else
                SelectedDeviceInfo = SupportedDisplays.First();
        }

        #endregion

        #region public properties

        /// <summary>
        /// The setter notifies on every assignment, even an unchanged one, and is also written from
        /// the reset worker thread.
        /// </summary>
        public bool IsCalibrationResetting
        {
            get { return _IsCalibrationResetting; }
            set
            {
                _IsCalibrationResetting = value;
                OnPropertyChange("IsCalibrationResetting");
            }
        }


        #endregion
        /// <summary>
        /// Unsubscribes from the hardware target before base disposal; the disposedValue guard
        /// keeps repeat calls from unsubscribing or disposing twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (HardwareTarget != null)
                    HardwareTarget.PropertyChanged -= HardwareTarget_PropertyChanged;

                base.Dispose(disposing);
                disposedValue = true;
            }
        }
    }
}
