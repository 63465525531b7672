// Simulated stand-in for a USB spectroradiometer: it measures the simulated screen's XYZ, with a
// small zero offset until dark-calibrated and ±0.05 % reading noise, and its spectrum. Its
// calibration certificate is an RTF file it writes to the temp folder.
using System;
using System.IO;
using System.Linq;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    /// <summary>
    /// ReadXYZ keeps the spectrum from the same measurement in Spectrum. It scales each XYZ value
    /// by one plus up to ±Noise from a shared, locked Random and adds darkOffset, which
    /// DarkCalibrate sets to zero. CertificatePath rewrites its file on each read.
    /// </summary>
    public class SimulatedMeter : IMeterDriver
    {
        private const string UnitSerial = "12345678";
        private const double ZeroOffset = 0.005;
        private const double Noise = 0.0005;
        private static readonly Random noise = new Random();
        private double darkOffset = ZeroOffset;

        public MeterDeviceInfo Definition
        {
            get
            {
                return new MeterDeviceInfo
                {
                    Key = "SIMULATED_METER", Value = (int)MeterProductID.Simulated, Manufacture = "Simulated", Model = "Spectroradiometer",
                    ImagePath = "SimulatedMeter.png", Modes = new[] { new MeterMode("Emissive") }
                };
            }
        }

        public string CertificatePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "SimulatedMeter_" + UnitSerial + ".rtf");
                File.WriteAllText(path, @"{\rtf1\ansi{\b Calibration certificate}\par " + Definition.Manufacture + " " + Definition.Model + ", serial " + UnitSerial
                    + @"\par Reading noise: \'b1" + Noise * 100 + @" %\par Zero offset before dark calibration: " + ZeroOffset + @" cd/m\'b2\par}");
                return path;
            }
        }

        public string[] FindUSB()
        {
            return new[] { UnitSerial };
        }

        public bool Open(MeterInitObject init)
        {
            return true;
        }

        public double[] Spectrum { get; private set; }

        public double[] ReadXYZ()
        {
            double[] spectrum;
            double[] xyz = SimulatedScreen.Measure(out spectrum);
            Spectrum = spectrum;
            lock (noise)
                return xyz.Select(v => v * (1 + Noise * (2 * noise.NextDouble() - 1)) + darkOffset).ToArray();
        }

        public void DarkCalibrate()
        {
            darkOffset = 0;
        }

        public void Dispose()
        {
        }
    }
}
