/*
 * Enums for a calibration database control's state, result message and window mode, plus the
 * interface through which such a control raises mode-change requests and is given a target state
 * as an untyped object.
 */
using Cal.CalIO;

namespace CalUI
{
    public enum CalibrationDB_Control_State { New, Edit};

    public enum CalibrationDB_Result_Message { DB_NoMessage, DB_Saved, DB_Cancled, DB_Created };

    public enum CalibrationDB_Window_Mode { UnSet, CloseMainWindow, StartSession, SaveSession, IdentityMode, CalibratorMode,
                                            ClientMode, LocationMode, WorkstationMode, DisplayMode, FindSession, LastMode };

    public delegate void CalibrationModeChangeHandler(object sender, CalibrationModeChangeEventArgs e);

    interface IDB_Control
    {
        event CalibrationModeChangeHandler ModeChangeRequest;
        CalibrationDB_Control_State ControlState { get; set; }
        void SetTargetToState(object state);
    }
}
