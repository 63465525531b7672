// Stands in for the calibration database server: the records its tables hold.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;

namespace Cal.CalDB.Store
{
    /// <summary>
    /// A stored record: its ID and the store keeping it.
    /// </summary>
    public abstract class Record
    {
        [XmlAttribute]
        public int ID { get; set; }

        internal CalDB_Store Store { get; set; }

        /// <summary>
        /// Writes the store with the record's current values.
        /// </summary>
        public void SaveChanges()
        {
            Store.Save();
        }

        internal static Image ToImage(byte[] data)
        {
            return data == null ? null : Image.FromStream(new MemoryStream(data));
        }
    }

    /// <summary>
    /// A record whose name is required: a blank name is refused and the record keeps the name it
    /// has (a new record without one is not added).
    /// </summary>
    public abstract class NamedRecord : Record
    {
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    name = value;
                }
            }
        }
    }

    public class Identity : NamedRecord, IIdentity
    {
        public string URL { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public Address Address { get; set; } = new Address();
        public byte[] LogoData { get; set; }

        [XmlIgnore]
        public Image Logo
        {
            get { return ToImage(LogoData); }
            set { LogoData = ImageByteConverter.GetBytes(value); }
        }
    }

    public class Calibrator : NamedRecord, ICalibrator
    {
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public byte[] LogoData { get; set; }

        [XmlIgnore]
        public Image Logo
        {
            get { return ToImage(LogoData); }
            set { LogoData = ImageByteConverter.GetBytes(value); }
        }
    }

    public class Client : NamedRecord, IClient
    {
        public string Email { get; set; }
        public string Notes { get; set; }
        public Address Address { get; set; } = new Address();
        public List<Location> Locations { get; set; } = new List<Location>();
        public int SelectedLocationID { get; set; }

        [XmlIgnore]
        public IClientLocation SelectedLocation
        {
            get { return Locations.FirstOrDefault(l => l.ID == SelectedLocationID); }
            set { SelectedLocationID = value == null ? 0 : ((Record)value).ID; }
        }

        /// <summary>
        /// The new location gets a default workstation, selected, until a real one is added.
        /// </summary>
        public IClientLocation AddLocation(string name, string notes, TemporaryAddress address)
        {
            var location = new Location { Name = name, Notes = notes };
            location.Address.UpdateFromTemporraryAddress(address);
            Location added = Store.Add(Locations, location);
            if (added != null)
            {
                var workstation = (Workstation)added.AddWorkstation(Localizer.LOC("DEFAULT"), "", "", "", "", "");
                workstation.IsDefault = true;
                added.SelectedWorkstation = workstation;
                Store.Save();
            }
            return added;
        }
    }

    public class Location : NamedRecord, IClientLocation
    {
        public string Notes { get; set; }
        public Address Address { get; set; } = new Address();
        public List<Workstation> Workstations { get; set; } = new List<Workstation>();
        public int SelectedWorkstationID { get; set; }

        [XmlIgnore]
        public IWorkstation SelectedWorkstation
        {
            get { return Workstations.FirstOrDefault(w => w.ID == SelectedWorkstationID); }
            set { SelectedWorkstationID = value == null ? 0 : ((Record)value).ID; }
        }

        public IWorkstation AddWorkstation(string name, string description, string manufacturer, string model, string serial, string notes)
        {
            Workstation workstation = Store.Add(Workstations, new Workstation { Name = name, Description = description });
            workstation.AddDisplay(manufacturer, model, serial, notes, 1, 1);
            return workstation;
        }

        public void TrimUnusedDefaultWorkstations()
        {
            Workstations.RemoveAll(w => w.IsDefault && !Store.Data.Calibrations.Any(c => c.WorkstationID == w.ID));
            Store.Save();
        }
    }

    public class Workstation : Record, IWorkstation
    {
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Made with its location, to be trimmed once unused.
        /// </summary>
        public bool IsDefault { get; set; }

        public List<Display> Displays { get; set; } = new List<Display>();
        public int SelectedDisplayID { get; set; }

        IEnumerable<IDisplays> IWorkstation.Displays
        {
            get { return Displays; }
        }

        [XmlIgnore]
        public IDisplays SelectedDisplay
        {
            get { return Displays.FirstOrDefault(d => d.ID == SelectedDisplayID); }
            set { SelectedDisplayID = value == null ? 0 : ((Record)value).ID; }
        }

        public IDisplays AddDisplay(string manufacturer, string model, string serial, string notes, int col, int row)
        {
            return Store.Add(Displays, new Display { Manufacturer = manufacturer, Model = model, Serial = serial, Notes = notes, Col = col, Row = row });
        }
    }

    public class Display : Record, IDisplays
    {
        public string Name
        {
            get { return (Manufacturer + " " + Model).Trim(); }
        }

        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Serial { get; set; }
        public string Notes { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
    }

    /// <summary>
    /// A recorded calibration session; it names its records by ID.
    /// </summary>
    public class Calibration : Record
    {
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PreNotes { get; set; }
        public string PostNotes { get; set; }
        public string FilePath { get; set; }
        public int IdentityID { get; set; }
        public int CalibratorID { get; set; }
        public int ClientID { get; set; }
        public int LocationID { get; set; }
        public int WorkstationID { get; set; }
        public int DisplayID { get; set; }
    }
}
