// Simulated stand-in for a pattern generator: it puts the pattern's RGB window on the simulated
// screen and reads the EDID of the simulated display.
using System;
using System.Linq;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    public class SimulatedSource : ISourceDriver
    {
        public virtual SourceDeviceInfo Definition
        {
            get
            {
                var info = new SourceDeviceInfo
                {
                    Key = "SIMULATED_SOURCE", Value = 61, Manufacture = "Simulated", Model = "Pattern Generator", SupportsGetEdid = true, Delay = 0.1
                };
                info.Setup.Notes = "Drives the simulated display.";
                info.Setup.Resync = "Resync shows the last pattern again.";
                return info;
            }
        }

        public double UpdateAvailable { get { return 0; } }

        public virtual bool Open(SourceInitObject init)
        {
            return true;
        }

        public void ShowPattern(int red, int green, int blue, bool is8Bit, bool isVideoLevel, double windowSize)
        {
            SimulatedScreen.Show(red, green, blue, is8Bit, isVideoLevel, windowSize);
        }

        /// <summary>
        /// The generator has the program's specialty patterns built in; the screen model keeps
        /// its last level, since it holds only a uniform window.
        /// </summary>
        public bool ShowSpecialtyPattern(string command, string key)
        {
            return CalAppPlatform.SpecialtyPattern.All.Any(p => p.Command == command);
        }

        public string GetEdid()
        {
            return SimulatedScreen.Panel.Edid(SimulatedDisplay.UnitSerial);
        }

        public void ClearUserPatterns()
        {
            throw new NotSupportedException("The simulated source holds no user patterns");
        }

        public void InitiateUpdate(double version)
        {
            throw new NotSupportedException("The simulated source has no firmware to update");
        }

        public void Dispose()
        {
        }
    }
}
