using System;
using System.IO;
using Cal.CalDB;

namespace CalMAN_Workflow
{
    public abstract partial class CalAppContext
    {
        private ICalDB_Source calDB;
        private bool calDBOpened;
        private TemporaryCalibration activeCalibrationSession;
        private bool isSessionStarted;
        private bool isSessionUnrecorded;

        /// <summary>
        /// The calibration database, opened on first use from its folder (see CalDB_Finder); null
        /// when none is installed.
        /// </summary>
        public ICalDB_Source CalDB
        {
            get
            {
                if (!calDBOpened)
                {
                    calDBOpened = true;
                    calDB = CalDB_Finder.Open(CalDB_Finder.Folder(ConfigManager));
                }
                return calDB;
            }
        }

        /// <summary>
        /// The session calibrations are made and saved for; until one is started or opened, a
        /// default session of the database's selected records.
        /// </summary>
        public TemporaryCalibration ActiveCalibrationSession
        {
            get
            {
                if (activeCalibrationSession == null)
                {
                    activeCalibrationSession = CalDB == null ? new TemporaryCalibration() : CalDB.GetDefaultTempCalibration();
                }
                return activeCalibrationSession;
            }
            set
            {
                activeCalibrationSession = value;
                OnPropertyChanged("ActiveCalibrationSession");
            }
        }

        /// <summary>
        /// A session was started and its workflow is being run.
        /// </summary>
        public bool IsSessionStarted
        {
            get { return isSessionStarted; }
            set
            {
                isSessionStarted = value;
                OnPropertyChanged("IsSessionStarted");
            }
        }

        /// <summary>
        /// The active session has data not yet recorded in the database.
        /// </summary>
        public bool IsSessionUnrecorded
        {
            get { return isSessionUnrecorded; }
            set
            {
                isSessionUnrecorded = value;
                OnPropertyChanged("IsSessionUnrecorded");
            }
        }

        /// <summary>
        /// A save of the session's data was asked for and waits for the user in the save window.
        /// </summary>
        public bool IsSaveDataAction { get; set; }

        /// <summary>
        /// The session editor is saving its edits.
        /// </summary>
        public bool IsSaveEditSession { get; set; }

        /// <summary>
        /// Saves the active session. With askUser the save window asks first (its Save calls back
        /// with false). Otherwise the workflow and its data are written to the session's file (a
        /// new one in the database folder, named after the session, or after the time when it has
        /// no name) and the session is recorded in the database.
        /// </summary>
        public void SaveActiveCal(bool askUser)
        {
            if (askUser)
            {
                IsSaveDataAction = true;
                ShowSaveCalibration();
                return;
            }
            TemporaryCalibration session = ActiveCalibrationSession;
            if (string.IsNullOrWhiteSpace(session.Name))
            {
                session.Name = DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
            }
            if (string.IsNullOrEmpty(session.CalibrationFileNameFullPath))
            {
                string folder = Directory.CreateDirectory(CalDB_Finder.Folder(ConfigManager)).FullName;
                string name = string.Concat(session.Name.Split(Path.GetInvalidFileNameChars()));
                string path = Path.Combine(folder, name + ".cdfx");
                for (int i = 2; File.Exists(path); i++)
                {
                    path = Path.Combine(folder, name + " (" + i + ").cdfx");
                }
                session.CalibrationFileName = Path.GetFileName(path);
                session.CalibrationFileNameFullPath = path;
            }
            SaveCalibrationFile(session.CalibrationFileNameFullPath);
            if (CalDB != null)
            {
                CalDB.SaveCalibration(session);
            }
            IsSessionUnrecorded = false;
        }

        /// <summary>
        /// Opens the session editor on a copy of the active session, which is recorded as a new
        /// session with its own file when saved.
        /// </summary>
        public void EditNewCalibration()
        {
            ActiveCalibrationSession = new TemporaryCalibration(ActiveCalibrationSession)
            {
                CalibrationID = -1,
                CalibrationFileName = null,
                CalibrationFileNameFullPath = null
            };
            IsSessionUnrecorded = true;
            EditCalibration();
        }

        /// <summary>
        /// Opens the database window to start a new session.
        /// </summary>
        public abstract void ShowStartCalibration();

        /// <summary>
        /// Opens the database window to find a recorded session.
        /// </summary>
        public abstract void ShowFindCalibration();

        /// <summary>
        /// Opens the session editor on the active session.
        /// </summary>
        public abstract void EditCalibration();

        /// <summary>
        /// Opens the database window's save panel.
        /// </summary>
        protected abstract void ShowSaveCalibration();

        /// <summary>
        /// Writes the workflow with its data to the file.
        /// </summary>
        protected abstract void SaveCalibrationFile(string path);
    }
}
