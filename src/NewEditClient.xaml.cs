/*
 * Supplies the client create/edit form, the EditableClient working copy that holds a client's
 * fields until they are committed, and the event arguments the forms in these files send when
 * asking the host to change view. The form rebuilds its copy whenever the DataContext or
 * ControlState changes, wrapping CalDB.SelectedClient in Edit state and starting blank otherwise.
 * Create adds a client built from the copy and makes it the session's client, while Save pushes
 * the copy back into the original record through EditableClient.Save. Every button ends by raising
 * ModeChangeRequest with LastMode, a result message and, after Create, the new client.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for NewEditClient.xaml
    /// </summary>
    public partial class NewEditClient : UserControl, IDB_Control, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        private EditableClient _CurrentIdentity = new EditableClient();

        private CalibrationDB_Control_State _ControlState;


        public NewEditClient()
        {
            InitializeComponent();

            // A new DataContext may carry a different database or selected client, so the copy has
            // to be reloaded.
            DataContextChanged += NewEditIdentity_DataContextChanged;
        }

        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Announces CalDB first because it is computed from DataContext and has no setter of
            // its own.
            OnPropertyChanged("CalDB");
            SetClient();
        }

        public EditableClient CurrentIdentity
        {
            get
            {
                return _CurrentIdentity;
            }
            set
            {
                // Reference comparison, so every newly constructed copy replaces the old one and
                // notifies the view.
                if (value != _CurrentIdentity)
                {
                    _CurrentIdentity = value;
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
                // A repeated value is ignored so an edit in progress survives; a change rebuilds
                // the copy before ControlState is announced.
                if (value != _ControlState)
                {
                    _ControlState = value;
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
                // Returns null for any other DataContext, which makes Create skip the database and
                // makes SetClient fall back to a blank copy.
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
                // In Edit state the copy wraps the selected client; if that is null the
                // EditableClient constructor still supplies an empty address.
                CurrentIdentity = new EditableClient(CalDB.SelectedClient);
            }
            else
            {
                CurrentIdentity = new EditableClient();
            }
        }

        /// <summary>
        /// Fires off the ModeChangeRequest event, assembling the appropriate args
        /// </summary>
        /// <param name="newMode"></param>
        /// <param name="message"></param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, IClient newClient)
        {
            // Null when nothing has subscribed, in which case the request is lost.
            if (ModeChangeRequest != null)
            {
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode) { ResultMessage = message, TargetStateObj = newClient });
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
            IClient client = null;
            if (CalDB != null)
            {
                // The client is added from the edited name, notes, email and address, then set as
                // the active session's client; with no CalDB the event still fires with a null
                // client.
                client = CalDB.AddClient(CurrentIdentity.Name, CurrentIdentity.Notes, CurrentIdentity.Email, CurrentIdentity.Address);
                if (this.DataContext is CalAppContext)
                {
                    (this.DataContext as CalAppContext).ActiveCalibrationSession.Client = client;
                }
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created, client);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            // Nothing is saved for a copy built in New state because its Original is null, though
            // DB_Saved is still sent.
            if (CurrentIdentity.Original != null)
            {
                CurrentIdentity.Save();
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved, null);
        }

        public void SetTargetToState(object state)
        {
            // States that are not an EditableClient, null included, leave the current copy
            // unchanged.
            if (state is EditableClient)
            {
                CurrentIdentity = (EditableClient)state;
            }
        }
    }

    /// <summary>
    /// Holds a client's editable fields apart from the stored record, so edits reach the record
    /// only when Save runs.
    /// </summary>
    public class EditableClient : System.ComponentModel.INotifyPropertyChanged
    {
        private string _Name;
        private string _Email;
        private string _Notes;
        public IClient Original { get; private set; }
        public TemporaryAddress Address { get; set; }

        public EditableClient()
        {
            _Name = "";
            _Email = "";
            _Notes = "";
            Original = null;
            Address = new TemporaryAddress();
        }
        /// <summary>
        /// With a null identity only Address is set; Name, Email and Notes keep their field
        /// defaults of null, unlike the parameterless constructor, which sets them to empty
        /// strings.
        /// </summary>
        public EditableClient(IClient identity)
        {
            if (identity != null)
            {
                Original = identity;
                Name = identity.Name;
                Notes = identity.Notes;
                Email = identity.Email;
                // The address is converted to a TemporaryAddress, so edits to it stay off the
                // record until Save copies them back.
                Address = identity.Address.ToTemporaryAddress(); 
            }
            else
            {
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
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                if (value != _Email)
                {
                    _Email = value;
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
        /// Copies every field, the address included, onto Original and then asks it to persist; a
        /// copy with no Original does nothing.
        /// </summary>
        public void Save()
        {
            if (Original != null)
            {
                Original.Name = Name;
                Original.Notes = Notes;
                Original.Email = Email;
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


    /// <summary>
    /// Carries the requested view mode, control state, result message and an optional state object
    /// from a form to whatever handles ModeChangeRequest.
    /// </summary>
    public class CalibrationModeChangeEventArgs : EventArgs
    {
        public CalibrationDB_Window_Mode RequestedMode { get; set; }

        public CalibrationDB_Control_State RequestedState { get; set; }

        public CalibrationDB_Result_Message ResultMessage { get; set; }

        public object TargetStateObj { get; set; }

        public bool IsWorkstationArray { get; set; }

        /// <summary>
        /// Defaults to New state and DB_NoMessage; the forms then override ResultMessage and
        /// TargetStateObj through an object initializer.
        /// </summary>
        public CalibrationModeChangeEventArgs(CalibrationDB_Window_Mode mode)
        {
            RequestedMode = mode;
            RequestedState = CalibrationDB_Control_State.New;
            ResultMessage = CalibrationDB_Result_Message.DB_NoMessage;
        }

        /// <summary>
        /// Sets mode, state and message in one call, leaving TargetStateObj null.
        /// </summary>
        public CalibrationModeChangeEventArgs(CalibrationDB_Window_Mode mode, CalibrationDB_Control_State newState, CalibrationDB_Result_Message message)
        {
            RequestedMode = mode;
            RequestedState = newState;
            ResultMessage = message;
        }
    }
}
