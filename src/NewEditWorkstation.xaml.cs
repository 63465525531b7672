/*
 * Backs the workstation create/edit form and its EditableWorkstation working copy. In Edit state
 * the copy wraps the selected workstation, reached through the selected client and location;
 * otherwise it is blank. Creating needs a ParentLocation, set either by SetTargetToState when it
 * is handed an IClientLocation or directly through the public field, and it adds one workstation
 * and then extra displays laid out over a Rows by Cols grid. The new workstation becomes the
 * location's selection and, when a CalAppContext is available, the active session's workstation.
 * Every button ends by raising ModeChangeRequest with LastMode.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for NewEditWorkstation.xaml
    /// </summary>
    public partial class NewEditWorkstation : System.Windows.Controls.UserControl, IDB_Control, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        private EditableWorkstation _CurrentCalibrator = new EditableWorkstation();
        /// <summary>
        /// Public so a host can set it directly; SetTargetToState also overwrites it, with null
        /// when the state is not an IClientLocation.
        /// </summary>
        public IClientLocation ParentLocation;

        private CalibrationDB_Control_State _ControlState;
        /// <summary>
        /// Grid dimensions for the displays created in Create_Record; both start at 1, which means
        /// a single display and no AddDisplay calls.
        /// </summary>
        private int _Rows = 1;
        private int _Cols = 1;
        private bool _IsArray;

        public NewEditWorkstation()
        {
            InitializeComponent();

            DataContextChanged += NewEditIdentity_DataContextChanged;
        }

        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnPropertyChanged("CalDB");

            // A new DataContext can change CalDB and its selection chain, so the copy is reloaded.
            SetCalibrator();
        }

        public EditableWorkstation CurrentCalibrator
        {
            get
            {
                return _CurrentCalibrator;
            }
            set
            {
                if (value != _CurrentCalibrator)
                {
                    _CurrentCalibrator = value;
                    OnPropertyChanged("CurrentCalibrator");
                }
            }
        }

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
                    // A repeated value is ignored so edits survive; a change reloads the copy
                    // before ControlState is announced.
                    SetCalibrator();
                    OnPropertyChanged("ControlState");
                }
            }
        }

        /// <summary>
        /// CalDB of the CalAppContext set as DataContext
        /// </summary>
        public ICalDB_Source CalDB
        {
            get
            {
                if (this.DataContext is CalAppContext)
                {
                    return (this.DataContext as CalAppContext).CalDB;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Null whenever the DataContext is not a CalAppContext; Create_Record then looks at the
        /// sender instead.
        /// </summary>
        public CalAppContext MainAppContext
        {
            get
            {
                return this.DataContext as CalAppContext;
            }
        }

        private void SetCalibrator()
        {
            // if CalDB is set
            if (CalDB != null && ControlState == CalibrationDB_Control_State.Edit)
            {
                if (this.DataContext is CalAppContext)
                {
                    // A null client, location or workstation anywhere along the chain gives null,
                    // and the constructor then leaves the copy blank.
                    CurrentCalibrator = new EditableWorkstation(CalDB.SelectedClient?.SelectedLocation?.SelectedWorkstation);
                }
            }
            else
            {
                CurrentCalibrator = new EditableWorkstation();
            }
        }

        /// <summary>
        /// Fires off the ModeChangeRequest event, assembling the appropriate args
        /// </summary>
        /// <param name="newMode"></param>
        /// <param name="message"></param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, IWorkstation newWorkstation)
        {
            if (ModeChangeRequest != null)
            {
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode) { ResultMessage = message, TargetStateObj = newWorkstation });
            }
        }

        #region INotifyPropertyChanged Members


        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Creates a new record, then fires ModeChangeRequest
        /// </summary>
        public void Create_Record(object sender, RoutedEventArgs e)
        {
            IWorkstation ws = null;
            if (ParentLocation != null)
            {
                // The serial is read from the edited display; a checked multiDisplayCB blanks it,
                // while an unchecked or indeterminate box keeps it.
                string ser = CurrentCalibrator.SelectedDisplay.Serial;
                if (multiDisplayCB.IsChecked.HasValue)
                {
                    if (multiDisplayCB.IsChecked.Value)
                    {
                        ser = "";
                    }
                }

                // The workstation is created with the selected display's manufacturer and model,
                // the chosen serial and an empty last argument.
                ws = ParentLocation.AddWorkstation(CurrentCalibrator.Name
                                                   , CurrentCalibrator.Description
                                                   , CurrentCalibrator.SelectedDisplay.Manufacturer
                                                   , CurrentCalibrator.SelectedDisplay.Model
                                                   , ser
                                                   , "");
                // The first grid cell is skipped, so for Rows 2 and Cols 3 AddDisplay runs five
                // times; a Rows or Cols of 0 or less makes the loops add nothing.
                bool first = true;
                for (int X = 1; X <= Rows; ++X)
                {
                    for (int Y = 1; Y <= Cols; ++Y)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            // Each extra display gets the same manufacturer, model and serial, and
                            // its column index Y is passed ahead of its row index X.
                            ws.AddDisplay(CurrentCalibrator.SelectedDisplay.Manufacturer, CurrentCalibrator.SelectedDisplay.Model, ser, "", Y, X);
                        }
                    }
                }

                // First() needs Displays to contain at least one entry at this point.
                ws.SelectedDisplay = ws.Displays.First();

                // Trimming runs after the new workstation is set up and before it is selected in
                // the location.
                ParentLocation.TrimUnusedDefaultWorkstations();

                ParentLocation.SelectedWorkstation = ws;
                // With no CalAppContext as DataContext, a CalAppContext passed as sender takes the
                // workstation; a clicked Button does not.
                if (MainAppContext != null)
                {
                    MainAppContext.ActiveCalibrationSession.Workstation = ws;
                }
                else if (sender is CalAppContext)
                {
                    ((CalAppContext)sender).ActiveCalibrationSession.Workstation = ws;
                }
            }
            // With no ParentLocation nothing is created and the request carries a null
            // workstation.
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created, ws);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            // A copy built in New state has no Original, so nothing is written, yet DB_Saved is
            // still sent.
            if (CurrentCalibrator.Original != null)
            {
                CurrentCalibrator.Save();
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved, null);
        }

        public void SetTargetToState(object state)
        {
            // An IClientLocation state resets the copy to blank and becomes ParentLocation; an
            // EditableWorkstation replaces the copy and clears ParentLocation unless it is also an
            // IClientLocation.
            if (state is EditableWorkstation)
            {
                CurrentCalibrator = (EditableWorkstation)state;
            }
            else
            {
                CurrentCalibrator = new EditableWorkstation();
            }

            ParentLocation = state as IClientLocation;
        }

        /// <summary>
        /// No range check here; Create_Record uses this value as the upper bound of its loop over
        /// rows.
        /// </summary>
        public int Rows 
        { 
            get 
            {
                return _Rows;
            }
            set
            {
                if (value != _Rows)
                {
                    _Rows = value;
                    OnPropertyChanged("Rows");
                }
            }
        }
        public int Cols 
        { 
            get 
            {
                return _Cols;
            }
            set
            {
                if (value != _Cols)
                {
                    _Cols = value;
                    OnPropertyChanged("Cols");
                }
            }
        }
        public bool IsArray
        {
            get
            {
                return _IsArray;
            }
            set
            {
                if (value != _IsArray)
                {
                    _IsArray = value;
                    OnPropertyChanged("IsArray");
                }
            }
        }
    }

    /// <summary>
    /// Holds a workstation's name, description and an EditableDisplay apart from the stored record.
    /// </summary>
    public class EditableWorkstation : System.ComponentModel.INotifyPropertyChanged
    {
        private string _Name = "";
        private string _Description = "";
        private EditableDisplay _SelectedDisplay;
        public IWorkstation Original { get; private set; }

        public EditableWorkstation()
        {
            Original = null;

            Name = "";
            Description = "";
            
            SelectedDisplay = new EditableDisplay();
        }

        /// <summary>
        /// Chaining to the parameterless constructor first means a null workstation still ends up
        /// with empty strings and a blank display.
        /// </summary>
        public EditableWorkstation(IWorkstation workstation)
            : this()
        {
            if (workstation != null)
            {
                Original = workstation;
                Name = workstation.Name;
                Description = workstation.Description;
                // The display copy comes from the workstation's selected display; it feeds
                // Create_Record but Save does not write it back.
                SelectedDisplay = new EditableDisplay(workstation.SelectedDisplay);
            }
        }

        public string Name 
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                }
            }
        }
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (value != _Description)
                {
                    _Description = value;
                }
            }
        }

        public EditableDisplay SelectedDisplay
        {
            get
            {
                return _SelectedDisplay;
            }
            // Private so the display copy can only be replaced by the constructors; callers edit
            // its fields instead.
            private set
            {
                if (value != _SelectedDisplay)
                {
                    _SelectedDisplay = value;
                }
            }
        }

        /// <summary>
        /// Only Name and Description are copied onto Original before it is persisted; a copy with
        /// no Original does nothing.
        /// </summary>
        public void Save()
        {
            if (Original != null)
            {
                Original.Name = Name;
                Original.Description = Description;
                Original.SaveChanges();
            }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
