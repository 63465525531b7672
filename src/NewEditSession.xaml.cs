/*
 * Drives the screen that starts a new calibration session or edits the active one: the user picks
 * identity, calibrator, client, location, workstation, display and a workflow, then starts or
 * saves. The calibration being built is kept in static fields shared by every instance. When the
 * screen hands off to a sub-form and a fresh instance comes back, SetCurrentCalibration resumes
 * the same object, and the sub-form's result arrives through SetTargetToState to fill the matching
 * slot. Start, Save and both Cancel handlers clear the shared calibration, and the multi-value
 * converter flattens the workflow menu into one list.
 */
using CalMAN_Workflow;
using Cal.CalDB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CalBinding;
using System.Windows.Documents;
using CalAppPlatform;

namespace CalUI
{
    public partial class NewEditSession : UserControl, INotifyPropertyChanged, IDB_Control
    {
        /// <summary>
        /// Set only by the two-argument constructor; with the parameterless one both keep their
        /// enum defaults, which SaveEdits reads to choose how to save.
        /// </summary>
        CalibrationDB_Control_State RequestedState;
        CalibrationDB_Window_Mode Mode;

        private CalibrationDB_Control_State _ControlState;
        /// <summary>
        /// Static so they outlive the control: the calibration in progress, the context it came
        /// from and whether it started as a copy of the active session.
        /// </summary>
        private static CalAppContext _persistedAppContext;
        private static TemporaryCalibration PersistedCalibration;
        private static bool _persistedFromEdit;
        private TemporaryCalibration _CurrentCalibration;
        private WorkflowMenuItemInfo _SelectedWorkflow;

        public event PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        public MainMenuControlVM MenuVM
        {
            get;
            private set;
        }

        public NewEditSession()
        {
            InitializeComponent();
            this.DataContextChanged += NewEditSessionControl_DataContextChanged;
        }


        public NewEditSession(CalibrationDB_Control_State ReqState, CalibrationDB_Window_Mode CalMode)
        {
            InitializeComponent();
            this.DataContextChanged += NewEditSessionControl_DataContextChanged;
            RequestedState = ReqState;
            Mode = CalMode;
        }

        void NewEditSessionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is CalAppContext)
            {
                var cac = this.DataContext as CalAppContext;
                MenuVM = new MainMenuControlVM(cac);
                // An existing selection is kept; otherwise the workflow whose path equals the
                // last-used path is chosen, falling back to the first menu item, or null when the
                // menu is empty.
                if (SelectedWorkflow == null)
                {
                    var wf = MenuVM.WorkflowMenuItems.Where(workflow => workflow.Info != null).FirstOrDefault(workflow => workflow.Info.Path == cac.CurrentAppSettings.UI_Preferences.LastWorkflowPath);
                    if (wf == null)
                    {
                        wf = MenuVM.WorkflowMenuItems.FirstOrDefault();
                    }
                    SelectedWorkflow = wf;
                }

                this.OnPropertyChanged("MenuVM");
                // SetCurrentCalibration reads the context itself, so it does not depend on CalDB
                // being assigned first.
                this.SetCurrentCalibration();
                this.CalDB = cac.CalDB;
                this.LicensedFeatures = cac.LicensedFeatures;

                this.OnPropertyChanged("CalDB");
                this.OnPropertyChanged("LicensedFeatures");

            }
            
        }

        public ICalDB_Source CalDB { get; private set; }
        public ApplicationLicensing LicensedFeatures { get; private set; }

        public CalibrationDB_Control_State ControlState
        {
            get
            {
                return _ControlState;
            }
            set
            {
                if (value != _ControlState)
                {
                    _ControlState = value;
                    SetCurrentCalibration();
                    OnPropertyChanged("ControlState");
                }
            }
        }

        #region methods

        /// <summary>
        /// A persisted calibration takes priority over the control state, so edits made before
        /// moving to a sub-screen survive the round trip. When it came from editing, its name is
        /// refreshed from the active session each time.
        /// </summary>
        private void SetCurrentCalibration()
        {
            if (NewEditSession.PersistedCalibration != null)
            {
                this.CurrentCalibration = NewEditSession.PersistedCalibration;
                if (_persistedFromEdit)
                    this.CurrentCalibration.Name = _persistedAppContext.ActiveCalibrationSession.Name;
                return;
            }

            var context = this.DataContext as CalAppContext;
            // Captured even when null and before the state check; it is read only when
            // _persistedFromEdit is true, which is set only with a non-null context.
            _persistedAppContext = context;
            if (ControlState == CalibrationDB_Control_State.Edit)
            {
                if (context != null)
                {
                    // Edit works on a copy built from the active session and stores it for later
                    // round trips; in New state the database's default calibration is used
                    // instead.
                    CurrentCalibration = new TemporaryCalibration(context.ActiveCalibrationSession);
                    NewEditSession.PersistedCalibration = CurrentCalibration;
                    _persistedFromEdit = true;
                }
            }
            else
            {
                if (context != null)
                {
                    CurrentCalibration = context.CalDB.GetDefaultTempCalibration();
                    NewEditSession.PersistedCalibration = CurrentCalibration;
                    _persistedFromEdit = false;
                }
                else
                    CurrentCalibration = new TemporaryCalibration();
            }
        }

        public TemporaryCalibration CurrentCalibration
        {
            get
            {
                return _CurrentCalibration;
            }
            set
            {
                if (value != _CurrentCalibration)
                {
                    _CurrentCalibration = value;
                    OnPropertyChanged("CurrentCalibration");
                }
            }
        }
        #endregion

        #region IDB-Control Methods

        public void SetTargetToState(object state)
        {
            if (state != null)
            {
                // A TemporaryCalibration replaces the whole calibration; any other object is
                // treated as a selection returned by a sub-form and written into each slot whose
                // interface it implements.
                if (state is TemporaryCalibration)
                {
                    CurrentCalibration = (TemporaryCalibration)state;
                }
                if (this.CurrentCalibration != null)
                {
                    if (state is IIdentity)
                    {
                        this.CurrentCalibration.Identity = state as IIdentity;
                    }
                    if (state is ICalibrator)
                    {
                        this.CurrentCalibration.Calibrator = state as ICalibrator;
                    }
                    if (state is IClient)
                    {
                        this.CurrentCalibration.Client = state as IClient;
                    }
                    if (state is IClientLocation)
                    {
                        this.CurrentCalibration.Location = state as IClientLocation;
                    }
                    if (state is IWorkstation)
                    {
                        this.CurrentCalibration.Workstation = state as IWorkstation;
                    }
                    if (state is IDisplays)
                    {
                        this.CurrentCalibration.Display = state as IDisplays;
                    }
                    // CurrentCalibration is announced after any non-null state, whether or not a
                    // slot matched, so bindings to its members reread them.
                    OnPropertyChanged("CurrentCalibration");
                }
            }
            else
            {
                // A null state falls back to the persisted calibration, or builds a new one when
                // none is stored.
                SetCurrentCalibration();
            }
        }

        #endregion

        #region UI Event Handlers
        private void IdentityNew(object sender, RoutedEventArgs e)
        {
            // Edit handlers wrap the current selection in an editable copy for the sub-form; New
            // handlers for identity, calibrator and client pass null, while location, workstation
            // and display pass the parent selection the new record belongs under.
            OnModeChangeRequest(CalibrationDB_Window_Mode.IdentityMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
        }

        private void IdentityEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.IdentityMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableIdentity(this.CurrentCalibration.Identity));
        }

        private void CalibratorNew(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.CalibratorMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
        }

        private void CalibratorEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.CalibratorMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableCalibrator(this.CurrentCalibration.Calibrator));
        }

        private void ClientNew(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.ClientMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
        }

        private void ClientEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.ClientMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableClient(this.CurrentCalibration.Client));
        }

        private void LocationNew(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LocationMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, this.CurrentCalibration.Client);
        }

        private void LocationEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LocationMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableClientLocation(this.CurrentCalibration.Location));
        }

        private void WorkstationNew(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.WorkstationMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, this.CurrentCalibration.Location);
        }

        private void WorkstationEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.WorkstationMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableWorkstation(this.CurrentCalibration.Workstation));
        }

        private void DisplayNew(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.DisplayMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, this.CurrentCalibration.Workstation);
        }

        private void DisplayEdit(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.DisplayMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, new EditableDisplay(this.CurrentCalibration.Display));
        }

        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Control_State newState, CalibrationDB_Result_Message message, object state)
        {
            if (ModeChangeRequest != null)
            {
                // Nothing is raised when no host has subscribed, so the buttons then do nothing
                // visible.
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode, newState, message) { TargetStateObj = state });
            }
        }


        public WorkflowMenuItemInfo SelectedWorkflow
        {
            get
            {
                return _SelectedWorkflow;
            }
            set
            {
                if(value != _SelectedWorkflow)
                {
                    _SelectedWorkflow = value;
                    OnPropertyChanged("SelectedWorkflow");

                }
            }
        }

        private void StartSessionClick(object sender, RoutedEventArgs e)
        {
            // Cleared before the workflow path is checked, so even a start that fails on a missing
            // file drops the shared calibration; CurrentCalibration still holds it for this
            // instance.
            NewEditSession.PersistedCalibration = null;
            var calParams = CurrentCalibration;
            var cac = this.DataContext as CalAppContext;
            if (cac != null && SelectedWorkflow != null)
            {
                
                string path = null;
                bool isWfInfo = false;
                if (SelectedWorkflow != null)
                {
                    if(SelectedWorkflow.IsBrowse)
                    {
                        // With the browse entry chosen and no path typed, the file prompt opens
                        // first; if the user cancels, the box stays empty and the existence check
                        // below stops the start.
                        if(browsePathBox.Text == "")
                        {
                            WorkflowBrowse(null, null);
                        }
                        path = browsePathBox.Text;
                    }
                    else if(SelectedWorkflow.Info != null)
                    {
                        isWfInfo = true;
                        path = SelectedWorkflow.Info.Path;
                    }
                }
                
                // Path is null when the selection is neither browse nor has Info; File.Exists then
                // returns false and the message is shown.
                if (!File.Exists(path))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("WORKFLOW_NOT_FOUND").Replace("{0}", path), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return;
                }
                // The window is asked to close before the session is installed and the workflow
                // loaded.
                OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
                
                cac.ActiveCalibrationSession = calParams;
                // Menu workflows load from their Info; browsed files load by path.
                if (isWfInfo)
                    cac.LoadWorkFlowFromInfo(SelectedWorkflow.Info);
                else 
                    cac.LoadWorkFlowFromFile(path, CalMAN_Workflow.WorkflowSaveRestoreTypes.WF_FOLDER);

                // Both flags are set only after the workflow load returns.
                cac.IsSessionStarted = true;
                cac.IsSessionUnrecorded = true;
            }
        }




        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel closes the window while Cancel_Edits returns to the previous mode; both drop
            // the shared calibration first.
            NewEditSession.PersistedCalibration = null;
            OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
        }

        private void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            var cac = this.DataContext as CalAppContext;
            string path;
            if(cac != null)
            {
                // The box is updated only when the prompt returns true.
                if(cac.WFLoadSave.PromptLoadWorkflowFileName(out path))
                    browsePathBox.Text = path;   
            }
        }

        private void Cancel_Edits(object sender, RoutedEventArgs e)
        {
            NewEditSession.PersistedCalibration = null;
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage, null);
        }

        private void SaveEdits(object sender, RoutedEventArgs e)
        {
            NewEditSession.PersistedCalibration = null;
            var cac = this.DataContext as CalAppContext;
            if (cac != null)
            {
                // IsSaveEditSession stays true just around the save calls below and is reset
                // afterwards.
                cac.IsSaveEditSession = true;

                cac.ActiveCalibrationSession = CurrentCalibration;

                // Example: built for Edit from a mode other than StartSession, the active
                // calibration is saved with true; otherwise it is saved with false, and not at all
                // while IsSaveDataAction is set.
                if (this.RequestedState == CalibrationDB_Control_State.Edit && Mode != CalibrationDB_Window_Mode.StartSession)
                {
                    cac.SaveActiveCal(true);
                }
                else
                {
                    if (!cac.IsSaveDataAction)
                        cac.SaveActiveCal(false);
                }
                cac.IsSaveEditSession = false;
            }

            // The host is told to return to the previous mode in either case, also when there is
            // no context to save into.
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage, null);
        }


        #endregion
    }

    /// <summary>
    /// Builds the flat list of workflow entries for a single list control from the nested menu of
    /// the view model passed as the first binding value.
    /// </summary>
    public class ItemSourceCountFilterConverter : IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var VM = values[0] as MainMenuControlVM;
            // Any first value that is not the menu view model passes through as is.
            if (VM == null)
                return values[0];
            var list = new List<object>();
            foreach (var item in VM.WorkflowMenuItems)
            {
                if (item.Info != null)
                    list.Add(item);
                if (item.WorkflowMenuItems != null)
                {
                    foreach (var subItem in item.WorkflowMenuItems)
                    {
                        if (subItem.Info != null)
                        {
                            // The sub-item's display name is overwritten on the shared menu
                            // object, e.g. parent "Display" and Info name "Basic" give "(Display)
                            // Basic"; it is rebuilt from Info.Name, so repeated conversions do not
                            // stack prefixes.
                            subItem.Name = "(" + item.Name + ")" + "   " + subItem.Info.Name;
                            list.Add(subItem);
                        }
                    }
                }
                // Browse and separator entries are added regardless of Info, after that item's
                // sub-items.
                if (item.IsBrowse || item.IsSeparator)
                    list.Add(item);
            }
            return list;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null; the converter works one way only.
            return null;
        }
    }
    
}
