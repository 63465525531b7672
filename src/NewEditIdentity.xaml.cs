/*
 * Shows a form for creating or editing an identity record and reports the outcome to its host
 * through ModeChangeRequest. The form's data comes from the CalAppContext in DataContext. In Edit
 * state with a database present, the form edits a wrapper of the database's selected identity;
 * otherwise it edits a blank wrapper. Either a data-context change or a state change rebuilds it.
 * Create adds a new identity to the database and makes it the active session's identity, and Save
 * writes the wrapper back to its record. Every button returns to the last mode with a result
 * message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Security;
using System.Security.Policy;
using CalMAN_Workflow;
using CalAppPlatform;
using CalBinding;
using System.Drawing;
using Cal.CalDB;
using System.IO;
using Microsoft.Win32;
using Image = System.Drawing.Image;

namespace CalUI
{
    public partial class NewEditIdentity : UserControl, INotifyPropertyChanged, IDB_Control
    {
        private CalibrationDB_Control_State _ControlState;

        public event PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        private EditableIdentity _CurrentIdentity = new EditableIdentity();


        public NewEditIdentity()
        {
            InitializeComponent();
            this.DataContextChanged += NewEditIdentity_DataContextChanged;
        }


        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
     
            // CalDB is computed from DataContext and has no backing field, so its change is
            // announced here for bindings.
            OnPropertyChanged("CalDB");
            SetIdentity();
        }

        public EditableIdentity CurrentIdentity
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
                    // SetIdentity runs before the change is announced, so bindings to ControlState
                    // already see the matching identity; switching to Edit picks the database's
                    // selected identity, and any other state picks a blank one.
                    SetIdentity();
                    OnPropertyChanged("ControlState");
                }
            }
        }

        public Cal.CalDB.ICalDB_Source CalDB
        {
            get 
            {
                // Any DataContext other than CalAppContext, including null, yields null, which the
                // methods below treat as no database.
                if (this.DataContext is CalAppContext)
                    return ((CalAppContext)this.DataContext).CalDB; 
                return null; 
            }
        }
        #region methods

        private void SetIdentity()
        {
            // Edit state alone is not enough: without a database it falls to the blank wrapper.
            if (CalDB != null && (ControlState == CalibrationDB_Control_State.Edit))
            {
                if (this.DataContext is CalAppContext)
                {
                    CurrentIdentity = new EditableIdentity(CalDB.SelectedIdentity);
                }
            }
            else
            {
                CurrentIdentity = new EditableIdentity();
            }
        }

        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, IIdentity newIdentity)
        {
            if (ModeChangeRequest != null)
            {
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode) { ResultMessage = message, TargetStateObj = newIdentity });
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

        #endregion

        #region UI Event Handlers

        private void Create_Record(object sender, RoutedEventArgs e)
        {
            IIdentity retIdentity = null;
            if (CalDB != null)
            {
                // The wrapper's fields are passed as they stand; the returned identity becomes the
                // active session's identity so the session screen shows the new record.
                retIdentity = CalDB.AddIdentity(CurrentIdentity.Name,CurrentIdentity.URL ,CurrentIdentity.Email ,CurrentIdentity.Notes,CurrentIdentity.Address, CurrentIdentity.Image);
                if (this.DataContext is CalAppContext)
                    (this.DataContext as CalAppContext).ActiveCalibrationSession.Identity = retIdentity;    
            }
            // Raised even when CalDB is null, in which case the host receives DB_Created with a
            // null identity.
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created, retIdentity);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            if(CurrentIdentity.Original != null)
            {
                // A wrapper built blank has no Original, so Save is skipped but the host still
                // gets DB_Saved.
                CurrentIdentity.Save();
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved, null);
        }

        private void FileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = CalAppPlatform.Localizer.LOC("FIND_IMAGE_FILTER");

            bool? result = dlg.ShowDialog();
            string pmFName;
            Image image;
            // The image changes only when the dialog was confirmed, the file still exists and Util
            // can load it; any other outcome leaves the current logo as it is.
            if(result==true && File.Exists(dlg.FileName) && Util.TryLoadImageFromPath(dlg.FileName, out pmFName, out image))
            {
                CurrentIdentity.Image = image;
            }
        }

        private void BrowseImageClick(object sender, RoutedEventArgs e)
        {
            FileBrowseButton_Click(sender,e);
        }
        #endregion

        #region IDB_Control Methods

        public void SetTargetToState(object state)
        {
            // Other state types are ignored. A later ControlState or DataContext change rebuilds
            // CurrentIdentity and replaces what was set here.
            if (state is EditableIdentity)
            {
                CurrentIdentity = (EditableIdentity)state;
            }
        }
        #endregion
        
    
   
    }




    /// <summary>
    /// Detached copy of an identity's fields that the form edits; nothing reaches the record until
    /// Save. Address is never null after construction, since both constructors fill it.
    /// </summary>
    public class EditableIdentity : INotifyPropertyChanged
    {
        private Image _Image;
        public IIdentity Original { get; private set; }

        public string Name { get; set;}
        public string URL { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public TemporaryAddress Address { get; set; }

        public EditableIdentity()
        {
            Address = new TemporaryAddress();
            Original = null;
        }


        public EditableIdentity(IIdentity identity)
        {
            if (identity != null)
            {
                this.Original = identity;
                this.Name = identity.Name;
                this.URL = identity.URL;
                this.Email = identity.Email;
                this.Notes = identity.Notes;
                this.Address = identity.Address.ToTemporaryAddress();
                this.Image = identity.Logo;
            }
            else
            {
                this.Address = new TemporaryAddress();
            }
        }

        public void Save()
        {
            if (Original != null)
            {
                Original.Name = this.Name;
                Original.URL = this.URL;
                Original.Email = this.Email;
                Original.Notes = this.Notes;
                // The record's existing address object is updated from the temporary one rather
                // than replaced.
                Original.Address.UpdateFromTemporraryAddress(Address);
                Original.Logo = this.Image;
                // SaveChanges comes last so the record persists only after every field, address
                // and logo included, has been copied.
                Original.SaveChanges();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public Image Image
        {
            get { return _Image; }
            set
            {
                // Only Image notifies; the text fields and Address are plain auto-properties, so
                // bindings see their changes only through their own edits.
                if (value != this._Image)
                {
                    _Image = value;
                    OnPropertyChanged("Image");


                   
                }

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
    }

}
