/*
 * Backs the form for creating or editing a client location, using an EditableClientLocation copy
 * that keeps name, notes and an address until they are saved. In Edit state the copy wraps the
 * selected location of the selected client, with null-conditional access so that a missing client
 * or location yields a blank copy. Creating needs a parent client, which only SetTargetToState
 * supplies, and only when the state object it receives is an IClient. Create, Save and Cancel all
 * end by raising ModeChangeRequest with LastMode and a result message.
 */
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for NewEditClientLocation.xaml
    /// </summary>
    public partial class NewEditClientLocation : UserControl, IDB_Control, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        private EditableClientLocation _CurrentIdentity = new EditableClientLocation();

        /// <summary>
        /// Set only by SetTargetToState; while it is null, Create adds nothing.
        /// </summary>
        private IClient ParentClient;

        private CalibrationDB_Control_State _ControlState;

        public NewEditClientLocation()
        {
            InitializeComponent();

            DataContextChanged += NewEditIdentity_DataContextChanged;
        }

        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnPropertyChanged("CalDB");

            // The copy depends on CalDB, which comes from the DataContext, so it is rebuilt after
            // the change is announced.
            SetClient();
        }

        public EditableClientLocation CurrentIdentity
        {
            get
            {
                return _CurrentIdentity;
            }
            set
            {
                if (value != _CurrentIdentity)
                {
                    _CurrentIdentity = value;
                    // A new reference always notifies, so each rebuild refreshes the bound fields.
                    OnPropertyChanged("CurrentIdentity");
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
                    // Equal values are skipped so an open edit is kept; a change reloads the copy
                    // before ControlState is announced.
                    SetClient();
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

        private void SetClient()
        {
            // if CalDB is set
            if (CalDB != null && ControlState == CalibrationDB_Control_State.Edit)
            {
                if (this.DataContext is CalAppContext)
                {
                    // If either SelectedClient or its SelectedLocation is null, the constructor
                    // receives null and builds a blank copy.
                    CurrentIdentity = new EditableClientLocation(CalDB.SelectedClient?.SelectedLocation);
                }
            }
            else
            {
                CurrentIdentity = new EditableClientLocation();
            }
        }

        /// <summary>
        /// Fires off the ModeChangeRequest event, assembling the appropriate args
        /// </summary>
        /// <param name="newMode"></param>
        /// <param name="message"></param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, IClientLocation newLoc)
        {
            if (ModeChangeRequest != null)
            {
                // Not raised when nothing is subscribed.
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode) { ResultMessage = message, TargetStateObj = newLoc });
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
        private void Create_Record(object sender, RoutedEventArgs e)
        {
            IClientLocation cl = null;
            // The parent is not taken from CalDB, so Create works only after SetTargetToState
            // received an IClient; otherwise the event fires with a null location.
            if (ParentClient != null)
            {
                cl = ParentClient.AddLocation(CurrentIdentity.Name, CurrentIdentity.Notes, CurrentIdentity.Address);
                // Selecting the new location lets the next views read it as the current one.
                ParentClient.SelectedLocation = cl;
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created, cl);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            // A copy created in New state has no Original, so nothing is written, yet DB_Saved is
            // still sent.
            if (CurrentIdentity.Original != null)
            {
                CurrentIdentity.Save();
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved, null);
        }

        public void SetTargetToState(object state)
        {
            // An IClient passed here resets the copy to blank and also becomes ParentClient; an
            // EditableClientLocation replaces the copy and leaves ParentClient null unless that
            // object is also an IClient.
            if (state is EditableClientLocation)
            {
                CurrentIdentity = (EditableClientLocation)state;
            }
            else
            {
                CurrentIdentity = new EditableClientLocation();
            }
            ParentClient = state as IClient;
        }

    }

    /// <summary>
    /// Keeps a location's name, notes and a TemporaryAddress apart from the stored record until
    /// Save copies them back.
    /// </summary>
    public class EditableClientLocation : System.ComponentModel.INotifyPropertyChanged
    {
        private string _Name = "";
        private string _Notes = "";
        public IClientLocation Original { get; private set; }
        public TemporaryAddress Address { get; set; }

        public EditableClientLocation()
        {
            Original = null;
            Name = "";
            Notes = "";
            Address = new TemporaryAddress();
        }
        /// <summary>
        /// A null location gives empty strings and an empty address, the same as the parameterless
        /// constructor.
        /// </summary>
        public EditableClientLocation(IClientLocation identity)
        {
            if (identity != null)
            {
                Original = identity;
                Name = identity.Name;
                Notes = identity.Notes;
                // The address is converted to a TemporaryAddress, so changes stay off the record
                // until Save.
                Address = identity.Address.ToTemporaryAddress();
            }
            else
            {
                Name = "";
                Notes = "";
                Address = new TemporaryAddress();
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
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                if (value != _Notes)
                {
                    _Notes = value;
                }
            }
        }

        /// <summary>
        /// Writes name, notes and address onto Original and then persists it; without an Original
        /// nothing happens.
        /// </summary>
        public void Save()
        {
            if (Original != null)
            {
                Original.Name = Name;
                Original.Notes= Notes;
                Original.Address.UpdateFromTemporraryAddress(Address);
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
