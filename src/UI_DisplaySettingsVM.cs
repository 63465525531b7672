/*
 * Lists the supported displays that have an enabled licence, grouped by manufacturer. Setting
 * CurrentManufacturer rebuilds ScopedDisplays, and that setter moves the selection into the new
 * list when needed. Setting SelectedDeviceInfo looks up the display's live connection and, if it
 * is connected, makes it the hardware target's display. The static lastSelection carries the
 * choice over to the next instance. The remaining methods act on the target's current display
 * response and do nothing when there is none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The display flyout's view model: licensed displays by manufacturer, the selection (kept for
    /// the next instance), the search state, and disconnecting or re-initialising the display.
    /// </summary>
    public class UI_DisplaySettingsVM : UI_HardwareVMBase
    {
        /// <summary>
        /// Shared by all instances and set by each non-null selection.
        /// </summary>
        private static DisplayInitObjectWrapper lastSelection;
        private string _CurrentManufacturer;
        private List<DisplayInitObjectWrapper> _ScopedDisplays;
        private DisplayInitObjectWrapper _SelectedDeviceInfo;
        private bool _Searching;
        private bool _IsCalibrationResetting;

        public UI_DisplaySettingsVM(CalAppContext appContext) : base(appContext)
        {
            DisplayInitObjectWrapper last = lastSelection;
            // Fills the shared SupportedDisplays list, passing the first non-auto port, or null
            // when there is none.
            DisplayInitObjectWrapper.InitSupportedDisplays(appContext.ConfigManager, appContext.TheContextManager, CommPortsNoAuto.Values.FirstOrDefault());
            // A display counts as licensed when some enabled licence entry carries its DisplayKey.
            // With no such entries the list is empty and the constructor selects nothing.
            LicensedDisplays = SupportedDisplays.Where(d => appContext.LicensedFeatures.CurrentPermissions.Displays.LicensedDisplays.Values.Any(l => l.Key == d.DisplayInitObject.DisplayKey && l.Enabled)).ToList();
            // Distinct and sorted: displays from makers B, A and B give [A, B].
            Manufacturers = LicensedDisplays.Select(d => d.Manufacture).Distinct().OrderBy(m => m).ToArray();
            DisplayHardwareResponse current = HardwareTarget.DisplayResponse;
            // The selection is, in order of preference: the licensed display the current target
            // connection is based on, then the remembered selection if it is still licensed, then
            // the first licensed display. It is null when none exists.
            DisplayInitObjectWrapper selection = (current == null ? null : LicensedDisplays.FirstOrDefault(d => current.BasedOnDeviceInfo(d.DisplayInitObject.DisplayInfo)))
                ?? (LicensedDisplays.Contains(last) ? last : LicensedDisplays.FirstOrDefault());
            if (selection != null)
            {
                // The manufacturer is set first so that ScopedDisplays exists before the next
                // line. That next line then overrides any display the scoped list picked on its
                // own.
                CurrentManufacturer = selection.Manufacture;
                SelectedDeviceInfo = selection;
            }
        }

        public List<DisplayInitObjectWrapper> SupportedDisplays { get { return DisplayInitObjectWrapper.SupportedDisplays; } }
        public List<DisplayInitObjectWrapper> LicensedDisplays { get; private set; }
        public string[] Manufacturers { get; private set; }
        public ContextManager ContextManager { get { return MainAppContext.TheContextManager; } }

        public string CurrentManufacturer
        {
            get { return _CurrentManufacturer; }
            set
            {
                if (value != _CurrentManufacturer)
                {
                    _CurrentManufacturer = value;
                    // Assigning ScopedDisplays can change SelectedDeviceInfo, so those
                    // notifications are raised before CurrentManufacturer's own.
                    ScopedDisplays = LicensedDisplays.Where(d => d.Manufacture == value).OrderBy(d => d.Name).ToList();
                    OnPropertyChanged("CurrentManufacturer");
                }
            }
        }

        /// <summary>The licensed displays of the current manufacturer; choosing them keeps the selection among them.</summary>
        public List<DisplayInitObjectWrapper> ScopedDisplays
        {
            get { return _ScopedDisplays; }
            private set
            {
                _ScopedDisplays = value;
                OnPropertyChanged("ScopedDisplays");
                // The selection is kept if it is in the new list. An empty list leaves the old
                // selection in place.
                if (!value.Contains(SelectedDeviceInfo) && value.Count > 0)
                    SelectedDeviceInfo = value[0];
            }
        }

        /// <summary>
        /// The chosen display, with its live connection looked up; a connected one becomes the
        /// target's display.
        /// </summary>
        public DisplayInitObjectWrapper SelectedDeviceInfo
        {
            get { return _SelectedDeviceInfo; }
            set
            {
                if (value != _SelectedDeviceInfo)
                {
                    _SelectedDeviceInfo = value;
                    if (value != null)
                    {
                        // The connection is looked up again each time a different display is
                        // chosen.
                        value.CurrentHardwareResponse = ContextManager.FindDisplay(value.DisplayInitObject);
                        // Choosing a display that is not connected leaves the target's display
                        // unchanged.
                        if (value.IsHardwareConnected)
                            HardwareTarget.DisplayResponse = value.CurrentHardwareResponse;
                        // Setting the selection to null does not clear the remembered selection.
                        lastSelection = value;
                    }
                    OnPropertyChanged("SelectedDeviceInfo");
                }
            }
        }

        public bool Searching
        {
            get { return _Searching; }
            set
            {
                if (value != _Searching)
                {
                    _Searching = value;
                    OnPropertyChanged("Searching");
                }
            }
        }

        /// <summary>True while the display is being put back to its factory settings.</summary>
        public bool IsCalibrationResetting
        {
            get { return _IsCalibrationResetting; }
            private set
            {
                // Notifies on every assignment, even when the value does not change.
                _IsCalibrationResetting = value;
                OnPropertyChanged("IsCalibrationResetting");
            }
        }

        /// <summary>Disconnects the target's display; the next connected one, if any, takes its place.</summary>
        public void DisconnectCurrent()
        {
            DisplayHardwareResponse response = HardwareTarget.DisplayResponse;
            if (response == null)
                return;
            // No wrapper keeps the connection that is about to be removed.
            foreach (DisplayInitObjectWrapper display in SupportedDisplays.Where(d => d.CurrentHardwareResponse == response))
                display.CurrentHardwareResponse = null;
            ContextManager.RemoveDisplay(response);
            // Falls back to the last connected display that remains, or null when none are left.
            HardwareTarget.DisplayResponse = ContextManager.ConnectedDisplayResponses.LastOrDefault();
        }

        /// <summary>Puts the target's display back to its factory settings, in the background.</summary>
        public void ReInitDisplay()
        {
            DisplayHardwareResponse response = HardwareTarget.DisplayResponse;
            // The flag stops a second reset from starting while one is running.
            if (response == null || IsCalibrationResetting)
                return;
            IsCalibrationResetting = true;
            var worker = new BackgroundWorker();
            // InitDisplay runs on a worker thread. When started from the UI thread, the completion
            // handler runs back on that thread, where the flag is reset.
            worker.DoWork += (sender, e) => response.InitDisplay();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                IsCalibrationResetting = false;
                // A failure is only logged. The flag is cleared in either case, so a reset can be
                // started again.
                if (e.Error != null)
                    AppLogger.WriteExceptionMessage(e.Error);
                worker.Dispose();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>Opens the LUT retarget window for the target's display.</summary>
        public void RetargetLUT_FromProfile()
        {
            if (HardwareTarget.DisplayResponse != null)
                UI_Provider.Provider.NewLutRetargetWindow(new RetargetLUTSettings(HardwareTarget.DisplayResponse)).ShowDialog();
        }

        /// <summary>Retargets a LUT from a calibration log, in the same window.</summary>
        public void LoadLUT_FromLog()
        {
            // Uses the same window as the profile path.
            RetargetLUT_FromProfile();
        }
    }
}
