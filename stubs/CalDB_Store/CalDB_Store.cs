// Stands in for the calibration database server: a store kept in one XML file (CalDB.xml in the
// database folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Cal.CalDB.Store
{
    /// <summary>
    /// The calibration database, kept in CalDB.xml in its folder and written on every change.
    /// </summary>
    public class CalDB_Store : ICalDB_Source
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(CalDB_Data));
        private readonly string filePath;

        /// <summary>
        /// Opens the store of the folder; a missing folder or file starts an empty one.
        /// </summary>
        public CalDB_Store(string folder)
        {
            filePath = Path.Combine(Directory.CreateDirectory(folder).FullName, "CalDB.xml");
            Data = new CalDB_Data();
            if (File.Exists(filePath))
            {
                using (var stream = File.OpenRead(filePath))
                {
                    Data = (CalDB_Data)serializer.Deserialize(stream);
                }
            }
            foreach (Record record in AllRecords())
            {
                record.Store = this;
            }
        }

        internal CalDB_Data Data { get; private set; }

        public IDB_Localizer Localizer { get; set; }

        public IIdentity SelectedIdentity
        {
            get { return Find<Identity>(Data.SelectedIdentityID); }
        }

        public ICalibrator SelectedCalibrator
        {
            get { return Find<Calibrator>(Data.SelectedCalibratorID); }
        }

        public IClient SelectedClient
        {
            get { return Find<Client>(Data.SelectedClientID); }
        }

        public IIdentity AddIdentity(string name, string url, string email, string notes, TemporaryAddress address, System.Drawing.Image logo)
        {
            var identity = new Identity { Name = name, URL = url, Email = email, Notes = notes, Logo = logo };
            identity.Address.UpdateFromTemporraryAddress(address);
            return Add(Data.Identities, identity, id => Data.SelectedIdentityID = id);
        }

        public ICalibrator AddCalibrator(string name, string phone, string email, string notes, System.Drawing.Image logo)
        {
            var calibrator = new Calibrator { Name = name, Phone = phone, Email = email, Notes = notes, Logo = logo };
            return Add(Data.Calibrators, calibrator, id => Data.SelectedCalibratorID = id);
        }

        public IClient AddClient(string name, string notes, string email, TemporaryAddress address)
        {
            var client = new Client { Name = name, Notes = notes, Email = email };
            client.Address.UpdateFromTemporraryAddress(address);
            return Add(Data.Clients, client, id => Data.SelectedClientID = id);
        }

        public TemporaryCalibration GetDefaultTempCalibration()
        {
            IClient client = SelectedClient;
            IClientLocation location = client == null ? null : client.SelectedLocation;
            IWorkstation workstation = location == null ? null : location.SelectedWorkstation;
            return new TemporaryCalibration
            {
                Identity = SelectedIdentity,
                Calibrator = SelectedCalibrator,
                Client = client,
                Location = location,
                Workstation = workstation,
                Display = workstation == null ? null : workstation.SelectedDisplay
            };
        }

        public void SaveCalibration(TemporaryCalibration calibration)
        {
            Calibration record = Find<Calibration>(calibration.CalibrationID) ?? Add(Data.Calibrations, new Calibration());
            calibration.CalibrationID = record.ID;
            record.Date = DateTime.Now;
            record.Name = calibration.Name;
            record.Description = calibration.Description;
            record.PreNotes = calibration.PreNotes;
            record.PostNotes = calibration.PostNotes;
            record.FilePath = calibration.CalibrationFileNameFullPath;
            record.IdentityID = Data.SelectedIdentityID = IdOf(calibration.Identity);
            record.CalibratorID = Data.SelectedCalibratorID = IdOf(calibration.Calibrator);
            record.ClientID = Data.SelectedClientID = IdOf(calibration.Client);
            record.LocationID = IdOf(calibration.Location);
            record.WorkstationID = IdOf(calibration.Workstation);
            record.DisplayID = IdOf(calibration.Display);
            if (calibration.Client != null)
            {
                calibration.Client.SelectedLocation = calibration.Location;
            }
            if (calibration.Location != null)
            {
                calibration.Location.SelectedWorkstation = calibration.Workstation;
            }
            if (calibration.Workstation != null)
            {
                calibration.Workstation.SelectedDisplay = calibration.Display;
            }
            Save();
        }

        public CalibrationSummary[] SearchCalibrations(int identityID, int calibratorID, int clientID, int locationID, int workstationID, int displayID, string searchText)
        {
            string[] words = (searchText ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return Data.Calibrations
                .Where(c => Matches(identityID, c.IdentityID) && Matches(calibratorID, c.CalibratorID) && Matches(clientID, c.ClientID)
                    && Matches(locationID, c.LocationID) && Matches(workstationID, c.WorkstationID) && Matches(displayID, c.DisplayID))
                .Select(c => new CalibrationSummary
                {
                    CalibrationID = c.ID,
                    Date = c.Date,
                    CalibrationName = c.Name,
                    Description = c.Description,
                    PreNotes = c.PreNotes,
                    PostNotes = c.PostNotes,
                    Identity = Find<Identity>(c.IdentityID),
                    Calibrator = Find<Calibrator>(c.CalibratorID),
                    Client = Find<Client>(c.ClientID),
                    Location = Find<Location>(c.LocationID),
                    Workstation = Find<Workstation>(c.WorkstationID),
                    Displays = Find<Display>(c.DisplayID),
                    Path = c.FilePath == null ? null : new FileInfo(c.FilePath)
                })
                .Where(s => words.All(word => new[]
                {
                    s.CalibrationName, s.Description, s.PreNotes, s.PostNotes,
                    s.Identity == null ? null : s.Identity.Name, s.Calibrator == null ? null : s.Calibrator.Name,
                    s.Client == null ? null : s.Client.Name, s.Location == null ? null : s.Location.Name,
                    s.Workstation == null ? null : s.Workstation.Name,
                    s.Displays == null ? null : s.Displays.Name, s.Displays == null ? null : s.Displays.Serial
                }.Any(field => field != null && field.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)))
                .OrderByDescending(s => s.Date)
                .ToArray();
        }

        /// <summary>
        /// Gives the record an ID and adds it (and selects it); a record whose required name is
        /// blank is refused (null).
        /// </summary>
        internal T Add<T>(List<T> list, T record, Action<int> select = null) where T : Record
        {
            if (record is NamedRecord && (record as NamedRecord).Name == null)
            {
                return null;
            }
            record.ID = ++Data.LastID;
            record.Store = this;
            list.Add(record);
            if (select != null)
            {
                select(record.ID);
            }
            Save();
            return record;
        }

        internal void Save()
        {
            using (var stream = File.Create(filePath))
            {
                serializer.Serialize(stream, Data);
            }
        }

        private static bool Matches(int wantedID, int id)
        {
            return wantedID < 0 || wantedID == id;
        }

        private static int IdOf(object record)
        {
            return record is Record ? ((Record)record).ID : 0;
        }

        private T Find<T>(int id) where T : Record
        {
            return AllRecords().OfType<T>().FirstOrDefault(r => r.ID == id);
        }

        private IEnumerable<Record> AllRecords()
        {
            IEnumerable<Location> locations = Data.Clients.SelectMany(c => c.Locations);
            IEnumerable<Workstation> workstations = locations.SelectMany(l => l.Workstations);
            return Data.Identities.Cast<Record>().Concat(Data.Calibrators).Concat(Data.Clients).Concat(locations)
                .Concat(workstations).Concat(workstations.SelectMany(w => w.Displays)).Concat(Data.Calibrations);
        }
    }

    /// <summary>
    /// The contents of the store's file.
    /// </summary>
    [XmlRoot("CalDB")]
    public class CalDB_Data
    {
        /// <summary>
        /// The last ID given to a record; IDs are never reused.
        /// </summary>
        public int LastID { get; set; }
        public int SelectedIdentityID { get; set; }
        public int SelectedCalibratorID { get; set; }
        public int SelectedClientID { get; set; }
        public List<Identity> Identities { get; set; } = new List<Identity>();
        public List<Calibrator> Calibrators { get; set; } = new List<Calibrator>();
        public List<Client> Clients { get; set; } = new List<Client>();
        public List<Calibration> Calibrations { get; set; } = new List<Calibration>();
    }
}
