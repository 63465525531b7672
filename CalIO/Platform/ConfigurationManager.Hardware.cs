using System.Collections.Generic;
using System.IO.Ports;

namespace Cal.CalIO
{
    public partial class ConfigurationManager
    {
        /// <summary>
        /// The meters the device drivers support, by product ID.
        /// </summary>
        public Dictionary<int, MeterDeviceInfo> SupportedMeters { get { return DeviceDrivers.SupportedMeters; } }
        public Dictionary<string, SourceDeviceInfo> SupportedSources { get { return DeviceDrivers.SupportedSources; } }
        public Dictionary<string, DisplayDeviceInfo> SupportedDisplays { get { return DeviceDrivers.SupportedDisplays; } }
        public SerialMeterManufacturer[] SupportedSerialMeters { get { return DeviceDrivers.SupportedSerialMeters; } }

        /// <summary>
        /// The machine's serial ports by name, with the number of their name (COM3 is 3); with
        /// includeAuto, "Auto" (0) comes first, meaning every port.
        /// </summary>
        public Dictionary<string, int> SerialPorts(bool includeAuto)
        {
            var ports = new Dictionary<string, int>();
            if (includeAuto)
            {
                ports.Add("Auto", 0);
            }
            foreach (string name in SerialPort.GetPortNames())
            {
                int number = PortNumber(name);
                if (number > 0)
                    ports[name] = number;
            }
            return ports;
        }

        /// <summary>
        /// The number a serial port's name gives (COM3 is 3); 0 when it gives none.
        /// </summary>
        internal static int PortNumber(string name)
        {
            int number;
            return int.TryParse(name.Replace("COM", ""), out number) && number > 0 ? number : 0;
        }
    }
}
