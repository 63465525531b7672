using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Cal.CalIO
{
    /// <summary>
    /// A measuring mode of a meter, such as a display technology it is set up for.
    /// </summary>
    public class MeterMode
    {
        public MeterMode(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A meter profile: the mode it was made in and the 3x3 matrix (row-major) it corrects readings with.
    /// </summary>
    public class MeterProfile : INotifyPropertyChanged
    {
        private string name;
        private MeterMode modeUsed;

        public MeterProfile(string name, MeterMode modeUsed, double[] matrix)
        {
            Name = name;
            ModeUsed = modeUsed;
            Matrix = matrix;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return name; }
            set { name = value; Changed("Name"); }
        }

        public MeterMode ModeUsed
        {
            get { return modeUsed; }
            set { modeUsed = value; Changed("ModeUsed"); }
        }

        public double[] Matrix { get; set; }

        public override string ToString()
        {
            return Name;
        }

        private void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A connected meter.
    /// </summary>
    public partial class CalMeter
    {
        private readonly ContextManager manager;
        private readonly MeterHardwareResponse response;
        private readonly MeterProfile defaultProfile;

        internal CalMeter(ContextManager manager, MeterHardwareResponse response, IMeterDriver driver)
        {
            this.manager = manager;
            this.response = response;
            Driver = driver;
            MeterDeviceInfo info = response.XMLInit.MeterDeviceInfo;
            defaultProfile = new MeterProfile("Default", info.Modes.FirstOrDefault(), new[] { 1.0, 0, 0, 0, 1, 0, 0, 0, 1 });
            CurrentProfile = defaultProfile;
            Profiles = new ObservableCollection<MeterProfile> { defaultProfile };
            string file = ProfileFile;
            if (file != null && File.Exists(file))
            {
                foreach (XElement p in XElement.Load(file).Elements("Profile"))
                    Profiles.Add(new MeterProfile((string)p.Attribute("Name"), Modes.FirstOrDefault(m => m.Name == (string)p.Attribute("Mode")) ?? defaultProfile.ModeUsed,
                        ((string)p.Attribute("Matrix")).Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()));
            }
        }

        /// <summary>Raised after every reading of any meter.</summary>
        public static event EventHandler MeterRead;

        internal IMeterDriver Driver { get; private set; }

        public string MeterSerial { get { return response.XMLInit.MeterSerial; } }

        /// <summary>Picture of the meter, relative to the images folder.</summary>
        public string ImagePath { get { return response.XMLInit.MeterDeviceInfo.ImagePath; } }

        /// <summary>The profile readings are corrected with.</summary>
        public MeterProfile CurrentProfile { get; set; }

        /// <summary>The default (uncorrected) profile first, then those of the meter's profile file.</summary>
        public ObservableCollection<MeterProfile> Profiles { get; private set; }

        public MeterMode[] Modes { get { return response.XMLInit.MeterDeviceInfo.Modes; } }

        /// <summary>"&lt;serial&gt;f.xml" in the context manager's profiles folder; null without one.</summary>
        private string ProfileFile
        {
            get { return manager.ProfilesDirPath == null ? null : Path.Combine(manager.ProfilesDirPath, MeterSerial + "f.xml"); }
        }

        /// <summary>Writes the profiles other than the default to the meter's profile file.</summary>
        public void SaveProfiles()
        {
            string file = ProfileFile;
            if (file != null)
                new XElement("MeterProfiles", Profiles.Skip(1).Select(p => new XElement("Profile", new XAttribute("Name", p.Name ?? ""),
                    new XAttribute("Mode", p.ModeUsed == null ? "" : p.ModeUsed.Name), new XAttribute("Matrix", string.Join(" ", p.Matrix.Select(v => v.ToString("R", CultureInfo.InvariantCulture))))))).Save(file);
        }

        /// <summary>Optionally goes back to the default profile, and optionally runs the meter's dark calibration.</summary>
        public void Initialize(bool resetProfile, bool darkCalibrate)
        {
            if (resetProfile)
                CurrentProfile = defaultProfile;
            if (darkCalibrate)
                manager.MeterIO(response, Driver.DarkCalibrate);
        }

        /// <summary>Takes one reading, corrected by the current profile, with its spectrum when the meter measures one.</summary>
        public MeasureDataPoint Read()
        {
            double[] xyz = null, spectrum = null;
            manager.MeterIO(response, () =>
            {
                xyz = Driver.ReadXYZ();
                spectrum = Driver.Spectrum;
            });
            double[] m = CurrentProfile.Matrix;
            var point = new MeasureDataPoint { Spectrum = spectrum };
            point.SetMeasured(m[0] * xyz[0] + m[1] * xyz[1] + m[2] * xyz[2], m[3] * xyz[0] + m[4] * xyz[1] + m[5] * xyz[2], m[6] * xyz[0] + m[7] * xyz[1] + m[8] * xyz[2]);
            EventHandler handler = MeterRead;
            if (handler != null)
                handler(this, EventArgs.Empty);
            return point;
        }
    }
}
