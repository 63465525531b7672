/*
 * Creates a display record under a workstation, or edits the selected display, through an
 * EditableDisplay copy that holds the fields the form binds to. The host window supplies the state
 * and a target object: a workstation target gives the parent that new displays are added to, and
 * Edit state copies the database's currently selected display. Create, Save and Cancel each ask
 * the host to return to the previous mode, and Create also passes the new display back as the
 * target.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CalAppPlatform;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for NewEditDisplays.xaml
    /// </summary>
    public partial class NewEditDisplays : UserControl, IDB_Control,  INotifyPropertyChanged
    {
        public NewEditDisplays()
        {
            InitializeComponent();
            DataContextChanged += NewEditIdentity_DataContextChanged;
        }

        /// <summary>
        /// Workstation that Create_Record adds to; it is set only when SetTargetToState receives an
        /// IWorkstation.
        /// </summary>
        private IWorkstation ParentWorkstation;

        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // CalDB is computed from DataContext, so a new context must raise its change
            // notification and reload the record.
            OnPropertyChanged("CalDB");
            //should be an Edit Mode object
            SetCalibrator();
        }

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public event CalibrationModeChangeHandler ModeChangeRequest;

        private EditableDisplay _CurrentRecord = new EditableDisplay();
        public EditableDisplay CurrentRecord 
        {
            get { return _CurrentRecord; }
            set 
            {
                if (value != _CurrentRecord)
                {
                    _CurrentRecord = value;
                    OnPropertyChanged("CurrentRecord");
                }
            }
        }
        private CalibrationDB_Control_State _ControlState;
        /// <summary>
        /// Changing the state reloads CurrentRecord before notifying, so bindings that react to
        /// ControlState already see the matching record.
        /// </summary>
        public CalibrationDB_Control_State ControlState { get { return _ControlState; }
            set
            {
                if (value != _ControlState)
                {
                    _ControlState = value;
                    SetCalibrator();
                    OnPropertyChanged("ControlState");
                }
            }
        }

        

        public ICalDB_Source CalDB
        {
            get
            {
                if (DataContext is CalMAN_Workflow.CalAppContext)
                {
                    return (DataContext as CalMAN_Workflow.CalAppContext).CalDB;
                }
                return null;
            }
        }
        #endregion

        #region Private utility methods
        private void SetCalibrator()
        {
            if (CalDB != null && ControlState == CalibrationDB_Control_State.Edit)
            {
                if (DataContext is CalMAN_Workflow.CalAppContext)
                {
                    // Null-conditional access means a missing client, location, workstation or
                    // selected display gives a record with a null Original, which Save_Edits will
                    // not write.
                    CurrentRecord = new EditableDisplay(CalDB.SelectedClient?.SelectedLocation?.SelectedWorkstation?.SelectedDisplay);
                }
            }
            else
            {
                // Every state other than Edit, and Edit without a database, starts from a blank
                // record.
                CurrentRecord = new EditableDisplay();
            }
        }
        #endregion

        #region Control Events

        /// <summary>
        /// Handles the mode change request.  Simpler to have a parmeterized event.
        /// </summary>
        /// <param name="newMode">New mode to enter</param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, IDisplays newDisplay)
        {
            if (ModeChangeRequest != null)
            {
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode)
                {
                    ResultMessage = message,
                    TargetStateObj = newDisplay
                });
            }
        }

        /// <summary>
        /// Trigger property changed event.
        /// </summary>
        /// <param name="propertyName">The changed property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Create a new display record on the parent workstation
        /// then set the MainWindow back.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Create_Record(object sender, RoutedEventArgs e)
        {
            IDisplays display = null;
            if (ParentWorkstation != null)
            {
                // Values come from the form's copy; when there is no parent workstation no display
                // is created and display stays null.
                display = ParentWorkstation.AddDisplay(CurrentRecord.Manufacturer, CurrentRecord.Model, CurrentRecord.Serial, CurrentRecord.Notes, CurrentRecord.Col, CurrentRecord.Row);
                ParentWorkstation.SelectedDisplay = display;
            }
            // DB_Created is sent even when display is null; the host clears its message and passes
            // this display to the previous mode as its target.
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created, display);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            // Only a record copied from an existing display can be saved; a blank record is
            // discarded, but DB_Saved is still reported.
            if(CurrentRecord.Original != null)
                CurrentRecord.Save();
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved,null);
        }
        #endregion

        public void SetTargetToState(object state)
        {
            // Any state other than an EditableDisplay, a workstation included, replaces
            // CurrentRecord with a blank record, so this call overrides the record SetCalibrator
            // loaded.
            if (state is EditableDisplay)
            {
                CurrentRecord = (EditableDisplay)state;
            }
            else
            {
                CurrentRecord = new EditableDisplay();
            }
            ParentWorkstation = state as IWorkstation;
        }
    }

    /// <summary>
    /// Copy of a display's fields for editing; the original display is changed only when Save runs.
    /// </summary>
    public class EditableDisplay : INotifyPropertyChanged
    {
        #region constructor
        /// <summary>
        /// A blank display starts at row 1, column 1 with empty text and no original.
        /// </summary>
        public EditableDisplay()
        {
            Manufacturer = "";
            Model = "";
            Serial = "";
            Notes = "";
            Row = 1;
            Col = 1;
            Original = null;
        }
        public EditableDisplay(IDisplays display)
        {
            // A null display leaves every string null, Row and Col at 0, and Original null.
            if (display != null)
            {
                Original = display;
                Manufacturer = display.Manufacturer;
                Model = display.Model;
                Serial = display.Serial;
                Row = display.Row;
                Col = display.Col;
                Notes = display.Notes;
            }
        }

        
        #endregion

        public IDisplays Original { get; private set; }
        #region Properties
        /// <summary>
        /// These are plain auto-properties that raise no change notification, so bindings see only
        /// the values present when CurrentRecord was last replaced.
        /// </summary>
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Serial { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public string Notes { get; set; }
        #endregion

        #region methods
        public void Save()
        {
            if (Original != null)
            {
                Original.Manufacturer = Manufacturer;
                Original.Model = Model;
                Original.Serial = Serial;
                Original.Col = Col;
                Original.Row = Row;
                Original.Notes = Notes;
                // Every field is written back to the original before SaveChanges is called on it.
                Original.SaveChanges();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
