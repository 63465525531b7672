using System;
using System.Linq;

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
    public class MeterProfile
    {
        public MeterProfile(string name, MeterMode modeUsed, double[] matrix)
        {
            Name = name;
            ModeUsed = modeUsed;
            Matrix = matrix;
        }

        public string Name { get; set; }
        public MeterMode ModeUsed { get; set; }
        public double[] Matrix { get; set; }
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
        }

        /// <summary>Raised after every reading of any meter.</summary>
        public static event EventHandler MeterRead;

        internal IMeterDriver Driver { get; private set; }

        public string MeterSerial { get { return response.XMLInit.MeterSerial; } }

        /// <summary>Picture of the meter, relative to the images folder.</summary>
        public string ImagePath { get { return response.XMLInit.MeterDeviceInfo.ImagePath; } }

        /// <summary>The profile readings are corrected with.</summary>
        public MeterProfile CurrentProfile { get; set; }

        /// <summary>Optionally goes back to the default profile, and optionally runs the meter's dark calibration.</summary>
        public void Initialize(bool resetProfile, bool darkCalibrate)
        {
            if (resetProfile)
                CurrentProfile = defaultProfile;
            if (darkCalibrate)
                manager.MeterIO(response, Driver.DarkCalibrate);
        }

        /// <summary>Takes one reading, corrected by the current profile.</summary>
        public MeasureDataPoint Read()
        {
            double[] xyz = null;
            manager.MeterIO(response, () => xyz = Driver.ReadXYZ());
            double[] m = CurrentProfile.Matrix;
            var point = new MeasureDataPoint();
            point.SetMeasured(m[0] * xyz[0] + m[1] * xyz[1] + m[2] * xyz[2], m[3] * xyz[0] + m[4] * xyz[1] + m[5] * xyz[2], m[6] * xyz[0] + m[7] * xyz[1] + m[8] * xyz[2]);
            EventHandler handler = MeterRead;
            if (handler != null)
                handler(this, EventArgs.Empty);
            return point;
        }
    }
}
