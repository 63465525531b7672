/*
 * Backs a form that either creates a new calibrator record or edits the one selected in the
 * database, working on an EditableCalibrator copy that the view binds to. The copy is rebuilt
 * whenever the DataContext or ControlState changes: Edit state with a database wraps
 * CalDB.SelectedCalibrator, and any other case gives a blank copy. The Create, Save and Cancel
 * handlers each end by raising ModeChangeRequest with LastMode and a result message, so the host
 * decides which view comes next. A host can also inject a prepared copy through SetTargetToState.
 */
using System.ServiceModel;
using CalMAN_Workflow;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Cal.CalDB;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for NewEditCalibrator.xaml
    /// </summary>
    public partial class NewEditCalibrator : System.Windows.Controls.UserControl, IDB_Control, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event CalibrationModeChangeHandler ModeChangeRequest;

        /// <summary>
        /// Starts blank so the bindings have a target before any DataContext arrives.
        /// </summary>
        private EditableCalibrator _CurrentCalibrator = new EditableCalibrator();

        private CalibrationDB_Control_State _ControlState;

        public NewEditCalibrator()
        {
            InitializeComponent();

            // Any DataContext swap can change what CalDB returns, so the bound copy is rebuilt
            // from the new source.
            DataContextChanged += NewEditIdentity_DataContextChanged;
        }

        void NewEditIdentity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // CalDB has no setter to announce itself, so bindings on it are told to re-read it
            // here.
            OnPropertyChanged("CalDB");

            SetCalibrator();
        }

        public EditableCalibrator CurrentCalibrator
        {
            get
            {
                return _CurrentCalibrator;
            }
            set
            {
                // Reference comparison: a freshly built copy always differs, so each SetCalibrator
                // call notifies the view.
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
                // Assigning the current state again does nothing, so an open edit is not
                // discarded; a real change reloads the copy before ControlState is announced.
                if (value != _ControlState)
                {
                    _ControlState = value;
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
                // A DataContext that is not a CalAppContext, null included, yields null, which the
                // handlers treat as having no database.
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

        private void SetCalibrator()
        {
            // if CalDB is set
            if (CalDB != null && ControlState == CalibrationDB_Control_State.Edit)
            {
                // Only Edit state with a database wraps the selected calibrator; New state, or no
                // database, gives an empty copy.
                CurrentCalibrator = new EditableCalibrator(CalDB.SelectedCalibrator);               
            }
            else
            {
                CurrentCalibrator = new EditableCalibrator();
            }
        }

        /// <summary>
        /// Fires off the ModeChangeRequest event, assembling the appropriate args
        /// </summary>
        /// <param name="newMode"></param>
        /// <param name="message"></param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Result_Message message, ICalibrator newCalibrator)
        {
            // With no subscriber the request is simply dropped.
            if (ModeChangeRequest != null)
            {
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(newMode) { ResultMessage = message, TargetStateObj = newCalibrator });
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
            ICalibrator cal = null;
            if (CalDB != null)
            {
                // The record is built from the edited fields and becomes the active session's
                // calibrator; with no CalDB nothing is added and the event still fires carrying a
                // null calibrator.
                cal = CalDB.AddCalibrator(CurrentCalibrator.Name, CurrentCalibrator.Phone, CurrentCalibrator.Email, CurrentCalibrator.Notes, CurrentCalibrator.Image);                
                if (this.DataContext is CalAppContext)
                {
                    (this.DataContext as CalAppContext).ActiveCalibrationSession.Calibrator = cal;
                }
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Created,cal);
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Cancled, null);
        }

        private void Save_Edits(object sender, RoutedEventArgs e)
        {
            // Original is null for a copy built in New state, so nothing is written in that case,
            // yet DB_Saved is still reported.
            if (CurrentCalibrator.Original != null)
            {
                CurrentCalibrator.Save();
            }
            OnModeChangeRequest(CalibrationDB_Window_Mode.LastMode, CalibrationDB_Result_Message.DB_Saved, null);
        }

        private void FileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog FilePicker = new Microsoft.Win32.OpenFileDialog();
            FilePicker.Filter = Localizer.LOC("FIND_IMAGE_FILTER");
            // The dialog must be confirmed and the file must exist; the image is replaced only
            // when loading succeeds, otherwise the previous image stays.
            if (FilePicker.ShowDialog() == true && System.IO.File.Exists(FilePicker.FileName))
            {
                string imageUri;
                System.Drawing.Image newImage;
                if (Util.TryLoadImageFromPath(FilePicker.FileName, out imageUri, out newImage))
                {
                    CurrentCalibrator.Image = newImage;
                }
            }
        }

        private void BrowseImageClick(object sender, RoutedEventArgs e)
        {
            // A second click handler that reuses the same browse-and-load logic.
            FileBrowseButton_Click(sender, e);
        }

        public void SetTargetToState(object state)
        {
            // Any other state type, null included, is ignored and the current copy stays.
            if (state is EditableCalibrator)
            {
                CurrentCalibrator = (EditableCalibrator)state;
            }
        }
    }
}
