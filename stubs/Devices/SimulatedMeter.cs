// Simulated stand-in for a USB colorimeter: it measures the simulated screen, with a small
// zero offset until dark-calibrated and ±0.05 % reading noise.
using System;
using System.Linq;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    public class SimulatedMeter : IMeterDriver
    {
        private const string UnitSerial = "12345678";
        private static readonly Random noise = new Random();
        private double darkOffset = 0.005;

        public MeterDeviceInfo Definition
        {
            get
            {
                return new MeterDeviceInfo
                {
                    Key = "SIMULATED_METER", Value = (int)MeterProductID.Simulated, Manufacture = "Simulated", Model = "Colorimeter",
                    ImagePath = "SimulatedMeter.png", Modes = new[] { new MeterMode("Emissive") }
                };
            }
        }

        public string CertificatePath { get { return null; } }

        public string[] FindUSB()
        {
            return new[] { UnitSerial };
        }

        public bool Open(MeterInitObject init)
        {
            return true;
        }

        public double[] ReadXYZ()
        {
            double[] xyz = SimulatedScreen.Measure();
            lock (noise)
                return xyz.Select(v => v * (1 + 0.0005 * (2 * noise.NextDouble() - 1)) + darkOffset).ToArray();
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
