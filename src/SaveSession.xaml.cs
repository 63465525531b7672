using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SaveSession.xaml
    /// </summary>
    public partial class SaveSession : UserControl, IDB_Control
    {
        public SaveSession()
        {
            InitializeComponent();
        }

        #region Button Click Functions
        /// <summary>
        /// Requests that the host window close, leaving the control state as New.
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow, CalibrationDB_Control_State.New, CalibrationDB_Result_Message.DB_NoMessage);
        }

        #region ModeChangeRequest
        /// <summary>
        /// Used when mode of operation is changed, Query or Edit
        /// </summary>
        public event CalibrationModeChangeHandler ModeChangeRequest;

        /// <summary>
        /// Current Control State for this User Control, returns New
        /// </summary>
        public CalibrationDB_Control_State ControlState { get { return CalibrationDB_Control_State.New; } set { } }

        /// <summary>
        /// Fires the Event created by any Class Extending this Interface
        /// to trigger communication with the Database
        /// </summary>
        /// <param name="newMode"> Change in Mode </param>
        /// <param name="newState"> Change in State </param>
        /// <param name="message"> Any passed Message for Result </param>
        private void OnModeChangeRequest(CalibrationDB_Window_Mode newMode, CalibrationDB_Control_State newState, CalibrationDB_Result_Message message)
        {
            // The handler is copied to a local first so that an unsubscribe on another thread
            // between the check and the call cannot leave a null delegate.
            CalibrationModeChangeHandler handler = ModeChangeRequest;
            if (handler != null)
                handler(this, new CalibrationModeChangeEventArgs(newMode, newState, message));
        }
        #endregion

        /// <summary>
        /// Asks the host to start a session in Edit state, with no result message.
        /// </summary>
        private void EditSession(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.StartSession, CalibrationDB_Control_State.Edit, CalibrationDB_Result_Message.DB_NoMessage);
        }

        #region IDB_Control
        public void SetTargetToState(object state)
        {

        }
        #endregion

        /// <summary>
        /// Saves the active calibration, then always closes the window through Cancel. Outside a
        /// session the save is unconditional; inside a session it only happens when
        /// IsSaveDataAction is set.
        /// </summary>
        private void SaveActiveCal(object sender, RoutedEventArgs e)
        {
            var calContext = this.DataContext as global::CalMAN_Workflow.CalAppContext;
            if (!calContext.IsSessionStarted)
            {
                calContext?.SaveActiveCal(false);
            }
            else
            {
                if (calContext.IsSaveDataAction)
                {
                    calContext?.SaveActiveCal(false);
                    // The flag is cleared after saving so a second click in the same session does
                    // not save again.
                    calContext.IsSaveDataAction = false;
                }
            }
            // Closing goes through the same mode-change request as Cancel, so listeners see one
            // close path whether or not anything was saved.
            this.Cancel(sender, e);
        }
        #endregion
    }
}
