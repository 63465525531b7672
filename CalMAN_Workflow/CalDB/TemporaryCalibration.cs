using System;
using System.IO;

namespace Cal.CalDB
{
    /// <summary>
    /// A calibration session: the records it is made for, its notes and the file its data is
    /// saved in. CalibrationID is -1 until the session is recorded.
    /// </summary>
    public class TemporaryCalibration
    {
        public TemporaryCalibration()
        {
            CalibrationID = -1;
        }

        /// <summary>
        /// A copy to edit; it stands for the same recorded session.
        /// </summary>
        public TemporaryCalibration(TemporaryCalibration calibration)
        {
            CalibrationID = calibration.CalibrationID;
            Name = calibration.Name;
            Description = calibration.Description;
            PreNotes = calibration.PreNotes;
            PostNotes = calibration.PostNotes;
            CalibrationFileName = calibration.CalibrationFileName;
            CalibrationFileNameFullPath = calibration.CalibrationFileNameFullPath;
            Identity = calibration.Identity;
            Calibrator = calibration.Calibrator;
            Client = calibration.Client;
            Location = calibration.Location;
            Workstation = calibration.Workstation;
            Display = calibration.Display;
        }

        public int CalibrationID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PreNotes { get; set; }
        public string PostNotes { get; set; }
        public string CalibrationFileName { get; set; }
        public string CalibrationFileNameFullPath { get; set; }
        public IIdentity Identity { get; set; }
        public ICalibrator Calibrator { get; set; }
        /// <summary>
        /// Setting the client (location, workstation) also sets the records below it to the
        /// ones it has selected.
        /// </summary>
        public IClient Client
        {
            get { return client; }
            set
            {
                client = value;
                Location = value == null ? null : value.SelectedLocation;
            }
        }

        public IClientLocation Location
        {
            get { return location; }
            set
            {
                location = value;
                Workstation = value == null ? null : value.SelectedWorkstation;
            }
        }

        public IWorkstation Workstation
        {
            get { return workstation; }
            set
            {
                workstation = value;
                Display = value == null ? null : value.SelectedDisplay;
            }
        }

        public IDisplays Display { get; set; }

        private IClient client;
        private IClientLocation location;
        private IWorkstation workstation;
    }

    /// <summary>
    /// A recorded calibration session as a search finds it.
    /// </summary>
    public class CalibrationSummary
    {
        public int CalibrationID { get; set; }

        /// <summary>
        /// When the session was last recorded.
        /// </summary>
        public DateTime Date { get; set; }
        public string CalibrationName { get; set; }
        public string Description { get; set; }
        public string PreNotes { get; set; }
        public string PostNotes { get; set; }
        public IIdentity Identity { get; set; }
        public ICalibrator Calibrator { get; set; }
        public IClient Client { get; set; }
        public IClientLocation Location { get; set; }
        public IWorkstation Workstation { get; set; }
        public IDisplays Displays { get; set; }

        /// <summary>
        /// The file holding the session's data.
        /// </summary>
        public FileInfo Path { get; set; }
    }
}
