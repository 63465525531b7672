using System.IO;
using Cal.CalDB;

namespace CalUI
{
    public partial class Window1VM
    {
        private CalibrationDB_Window calibrationDB_Window;

        public override void ShowStartCalibration()
        {
            ShowCalibrationDB_Window(CalibrationDB_Window_Mode.StartSession, CalibrationDB_Control_State.New);
        }

        public override void ShowFindCalibration()
        {
            ShowCalibrationDB_Window(CalibrationDB_Window_Mode.FindSession, CalibrationDB_Control_State.New);
        }

        public override void EditCalibration()
        {
            ShowCalibrationDB_Window(CalibrationDB_Window_Mode.StartSession, CalibrationDB_Control_State.Edit);
        }

        /// <summary>
        /// The save asked for waits for the user only while the window is open.
        /// </summary>
        protected override void ShowSaveCalibration()
        {
            ShowCalibrationDB_Window(CalibrationDB_Window_Mode.SaveSession, CalibrationDB_Control_State.New);
            IsSaveDataAction = false;
        }

        /// <summary>
        /// Shows the calibration database window (made once; closing hides it) on a panel. The
        /// database's column names are first given their texts: from DB_Definitions.xml in the
        /// database folder when there is one, else the default definition.
        /// </summary>
        private void ShowCalibrationDB_Window(CalibrationDB_Window_Mode mode, CalibrationDB_Control_State state)
        {
            if (CalDB != null && CalDB.Localizer == null)
            {
                string path = Path.Combine(CalDB_Finder.Folder(ConfigManager), "DB_Definitions.xml");
                CalDB.Localizer = File.Exists(path) ? new DB_Localizer(path, ConfigManager, CurrentAppSettings.UI_Preferences) : new DB_Localizer();
            }
            if (calibrationDB_Window == null)
            {
                calibrationDB_Window = new CalibrationDB_Window { MainAppContext = this };
            }
            calibrationDB_Window.ShowDialog(new CalibrationModeChangeEventArgs(mode, state, CalibrationDB_Result_Message.DB_NoMessage));
        }
    }
}
