using System.Collections.Generic;

namespace Cal.CalIO
{
    /// <summary>
    /// The setup block of a device definition.
    /// </summary>
    public class DeviceSetup
    {
        /// <summary>The device connects to this PC, on Port, instead of being searched for.</summary>
        public bool WaitConnect { get; set; }
        public int Port { get; set; }
        public string Notes { get; set; }
        /// <summary>Message telling the user how to resync; empty when the device cannot resync.</summary>
        public string Resync { get; set; }
        public bool EnableUniformityGrid { get; set; }
        public int GridX { get; set; }
        public int GridY { get; set; }
    }

    /// <summary>
    /// The definition of a supported device: identity, setup and supported connections.
    /// </summary>
    public class HardwareDeviceInfo
    {
        public HardwareDeviceInfo()
        {
            Setup = new DeviceSetup();
        }

        /// <summary>Unique name of the definition, used in saved settings and licences.</summary>
        public string Key { get; set; }
        /// <summary>Numeric device ID.</summary>
        public int Value { get; set; }
        public string Manufacture { get; set; }
        public string Model { get; set; }
        public DeviceSetup Setup { get; set; }
        public bool IR { get; set; }
        public bool EXE { get; set; }
        public bool COMM { get; set; }
        public bool Socket { get; set; }
        public int SocketPort { get; set; }
        public bool Addressable { get; set; }
        public bool SupportsCalmanDiscovery { get; set; }
    }

    /// <summary>
    /// Definition of a meter type.
    /// </summary>
    public class MeterDeviceInfo : HardwareDeviceInfo
    {
        public MeterDeviceInfo()
        {
            Modes = new MeterMode[0];
        }

        public MeterMode[] Modes { get; set; }
        /// <summary>Picture of the meter, relative to the images folder.</summary>
        public string ImagePath { get; set; }
        /// <summary>Bits of the serial search mask this meter answers; 0 for USB meters.</summary>
        public int SerialMask { get; set; }
        public bool UsesIPAddress { get; set; }
    }

    /// <summary>
    /// Definition of a pattern source type.
    /// </summary>
    public class SourceDeviceInfo : HardwareDeviceInfo
    {
        public int DeviceTypeID { get; set; }
        public bool DVD { get; set; }
        public bool SupportsUpdate { get; set; }
        public bool SupportsUserPatterns { get; set; }
        public bool SupportsGetEdid { get; set; }
        /// <summary>Default wait, in seconds, after a pattern change before reading.</summary>
        public double Delay { get; set; }
        /// <summary>The network settings file the device reads; null when it has none.</summary>
        public CalAppPlatform.SourceNetConfig NetConfig { get; set; }
    }

    /// <summary>
    /// Definition of a display type.
    /// </summary>
    public class DisplayDeviceInfo : HardwareDeviceInfo
    {
        public DisplayDeviceInfo()
        {
            Memories = new MemorySetting[0];
            DataPoints = new DatapointSetDescription[0];
        }

        public MemorySetting[] Memories { get; set; }
        public DatapointSetDescription[] DataPoints { get; set; }
        /// <summary>The display takes per-channel 1D LUTs.</summary>
        public bool Supports1DLut { get; set; }
    }

    /// <summary>
    /// One memory (picture mode) of a display.
    /// </summary>
    public class MemorySetting
    {
        public string Name { get; set; }
        public int Index { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Connection settings shared by source and display init objects, seeded from the definition.
    /// </summary>
    public abstract class DeviceInitObject
    {
        protected DeviceInitObject(HardwareDeviceInfo info, int commID)
        {
            IR = info.IR;
            EXE = info.EXE;
            COMM = info.COMM;
            Socket = info.Socket;
            SocketPort = info.SocketPort;
            Addressable = info.Addressable;
            SupportsCalmanDiscovery = info.SupportsCalmanDiscovery;
            IP = "";
            CommID = commID;
        }

        public bool IR { get; set; }
        public bool EXE { get; set; }
        public bool COMM { get; set; }
        public bool Socket { get; set; }
        public int CommPort { get; set; }
        public int CommGroup { get; set; }
        /// <summary>ID of an addressable device on its bus.</summary>
        public int CommID { get; set; }
        public string IP { get; set; }
        public int SocketPort { get; set; }
        public bool Addressable { get; set; }
        public bool SupportsCalmanDiscovery { get; set; }
    }

    /// <summary>
    /// What is needed to connect one meter.
    /// </summary>
    public class MeterInitObject
    {
        public MeterInitObject(int meterTypeID, string meterSerial, MeterDeviceInfo meterDeviceInfo)
        {
            MeterTypeID = meterTypeID;
            MeterSerial = meterSerial;
            MeterDeviceInfo = meterDeviceInfo;
        }

        public int MeterTypeID { get; set; }
        public string MeterSerial { get; set; }
        public MeterDeviceInfo MeterDeviceInfo { get; set; }
        public int CommPort { get; set; }
        public string IpAddress { get; set; }
    }

    /// <summary>
    /// What is needed to connect one pattern source.
    /// </summary>
    public class SourceInitObject : DeviceInitObject
    {
        public SourceInitObject(string sourceKey, int commID, SourceDeviceInfo sourceInfo) : base(sourceInfo, commID)
        {
            SourceKey = sourceKey;
            SourceInfo = sourceInfo;
            DeviceTypeID = sourceInfo.DeviceTypeID;
            DVD = sourceInfo.DVD;
            SupportsUpdate = sourceInfo.SupportsUpdate;
            Delay = sourceInfo.Delay;
        }

        public string SourceKey { get; set; }
        public SourceDeviceInfo SourceInfo { get; set; }
        public int DeviceTypeID { get; set; }
        public bool DVD { get; set; }
        public bool SupportsUpdate { get; set; }
        /// <summary>Wait, in seconds, after a pattern change before reading.</summary>
        public double Delay { get; set; }
    }

    /// <summary>
    /// What is needed to connect one display.
    /// </summary>
    public class DisplayInitObject : DeviceInitObject
    {
        public DisplayInitObject(string displayKey, int commID, DisplayDeviceInfo displayInfo) : base(displayInfo, commID)
        {
            DisplayKey = displayKey;
            DisplayInfo = displayInfo;
        }

        public string DisplayKey { get; set; }
        public DisplayDeviceInfo DisplayInfo { get; set; }
        public string Notes { get { return DisplayInfo.Setup.Notes; } }
        public DatapointSetDescription[] DataPointsAvailable { get { return DisplayInfo.DataPoints; } }
        public IEnumerable<MemorySetting> MemoriesAvailable { get { return DisplayInfo.Memories; } }
    }

    /// <summary>
    /// A maker of serial or network meters, offered as a check box in the meter search.
    /// </summary>
    public class SerialMeterManufacturer
    {
        public string Name { get; set; }
        /// <summary>The search-mask bits of this maker's meters, as text.</summary>
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public bool UsesIPAddress { get; set; }

        public SerialMeterManufacturer Copy()
        {
            return (SerialMeterManufacturer)MemberwiseClone();
        }
    }
}

namespace CalAppPlatform
{
    /// <summary>
    /// What a network source's settings file names: the device and its default host name.
    /// </summary>
    public class SourceNetConfig
    {
        public string DeviceName { get; set; }
        public string FQDN { get; set; }
    }
}
