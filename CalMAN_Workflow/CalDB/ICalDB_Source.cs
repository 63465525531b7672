using System.Collections.Generic;
using System.Drawing;

namespace Cal.CalDB
{
    /// <summary>
    /// The calibration database: identities, calibrators, clients (with their locations,
    /// workstations and displays) and the calibration sessions recorded against them.
    /// </summary>
    public interface ICalDB_Source
    {
        /// <summary>
        /// Gives the column names of the database the text shown to the user.
        /// </summary>
        IDB_Localizer Localizer { get; set; }

        /// <summary>
        /// The records last added or last used by a recorded session; null while there are none.
        /// </summary>
        IIdentity SelectedIdentity { get; }
        ICalibrator SelectedCalibrator { get; }
        IClient SelectedClient { get; }

        /// <summary>
        /// Adds and selects a record; null, and nothing added, when the name is blank.
        /// </summary>
        IIdentity AddIdentity(string name, string url, string email, string notes, TemporaryAddress address, Image logo);
        ICalibrator AddCalibrator(string name, string phone, string email, string notes, Image logo);
        IClient AddClient(string name, string notes, string email, TemporaryAddress address);

        /// <summary>
        /// A new, unrecorded session made of the selected records.
        /// </summary>
        TemporaryCalibration GetDefaultTempCalibration();

        /// <summary>
        /// Records the session (a new record unless its CalibrationID names one) and selects its
        /// records; the session gets the record's ID.
        /// </summary>
        void SaveCalibration(TemporaryCalibration calibration);

        /// <summary>
        /// The recorded sessions, newest first, whose records have the given IDs (-1: any) and
        /// whose fields hold every word of the search text.
        /// </summary>
        CalibrationSummary[] SearchCalibrations(int identityID, int calibratorID, int clientID, int locationID, int workstationID, int displayID, string searchText);
    }

    /// <summary>
    /// Translates database column names into the text shown to the user.
    /// </summary>
    public interface IDB_Localizer
    {
        string Localize(string columnName);
    }

    /// <summary>
    /// The company doing the calibration.
    /// </summary>
    public interface IIdentity
    {
        string Name { get; set; }
        string URL { get; set; }
        string Email { get; set; }
        string Notes { get; set; }
        Address Address { get; }
        Image Logo { get; set; }

        /// <summary>
        /// Stores the record's current values.
        /// </summary>
        void SaveChanges();
    }

    /// <summary>
    /// The technician doing the calibration.
    /// </summary>
    public interface ICalibrator
    {
        string Name { get; set; }
        string Phone { get; set; }
        string Email { get; set; }
        string Notes { get; set; }
        Image Logo { get; set; }
        void SaveChanges();
    }

    /// <summary>
    /// A customer, with the locations where their displays are.
    /// </summary>
    public interface IClient
    {
        string Name { get; set; }
        string Email { get; set; }
        string Notes { get; set; }
        Address Address { get; }
        IClientLocation SelectedLocation { get; set; }
        IClientLocation AddLocation(string name, string notes, TemporaryAddress address);
        void SaveChanges();
    }

    /// <summary>
    /// A client's site; it starts with a default workstation.
    /// </summary>
    public interface IClientLocation
    {
        string Name { get; set; }
        string Notes { get; set; }
        Address Address { get; }
        IWorkstation SelectedWorkstation { get; set; }

        /// <summary>
        /// Adds a workstation holding its first display (row 1, column 1).
        /// </summary>
        IWorkstation AddWorkstation(string name, string description, string manufacturer, string model, string serial, string notes);

        /// <summary>
        /// Removes the default workstations no recorded session uses.
        /// </summary>
        void TrimUnusedDefaultWorkstations();
        void SaveChanges();
    }

    /// <summary>
    /// A place at a location holding one display or an array of them.
    /// </summary>
    public interface IWorkstation
    {
        string Name { get; set; }
        string Description { get; set; }
        IEnumerable<IDisplays> Displays { get; }
        IDisplays SelectedDisplay { get; set; }
        IDisplays AddDisplay(string manufacturer, string model, string serial, string notes, int col, int row);
        void SaveChanges();
    }

    /// <summary>
    /// A display of a workstation, at its row and column of the array.
    /// </summary>
    public interface IDisplays
    {
        /// <summary>
        /// Manufacturer and model.
        /// </summary>
        string Name { get; }
        string Manufacturer { get; set; }
        string Model { get; set; }
        string Serial { get; set; }
        string Notes { get; set; }
        int Row { get; set; }
        int Col { get; set; }
        void SaveChanges();
    }
}
