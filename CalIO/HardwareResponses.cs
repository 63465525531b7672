using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

namespace Cal.CalIO
{
    /// <summary>
    /// The result of connecting a device: its status and the device object.
    /// </summary>
    public abstract partial class ContextHardwareResponse : INotifyPropertyChanged
    {
        private HardwareConnectionStatus _Status;

        public event PropertyChangedEventHandler PropertyChanged;

        public HardwareConnectionStatus Status
        {
            get { return _Status; }
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>Maker and model.</summary>
        public string DisplayName { get; protected set; }

        /// <summary>Maker, model and the unit or connection, e.g. "Simulated Colorimeter (12345678)".</summary>
        public string QualifiedName
        {
            get
            {
                string detail = Detail();
                return string.IsNullOrEmpty(detail) ? DisplayName : DisplayName + " (" + detail + ")";
            }
        }

        public override string ToString()
        {
            return QualifiedName;
        }

        /// <summary>The unit's serial number or connection address.</summary>
        protected abstract string Detail();

        /// <summary>The address a source or display is connected at.</summary>
        protected static string Address(DeviceInitObject init)
        {
            return init.Socket ? init.IP : init.COMM ? "COM" + init.CommPort : "";
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A connected meter.
    /// </summary>
    public partial class MeterHardwareResponse : ContextHardwareResponse
    {
        internal MeterHardwareResponse(MeterInitObject init)
        {
            XMLInit = init;
            DisplayName = init.MeterDeviceInfo.Manufacture + " " + init.MeterDeviceInfo.Model;
        }

        public MeterInitObject XMLInit { get; private set; }
        public CalMeter Meter { get; internal set; }
        public bool IsSimulated { get { return XMLInit.MeterTypeID == (int)MeterProductID.Simulated; } }
        /// <summary>Path of the meter's calibration certificate, or null.</summary>
        public string NIST_Path { get { return Meter.Driver.CertificatePath; } }

        protected override string Detail()
        {
            return XMLInit.MeterSerial;
        }
    }

    /// <summary>
    /// A connected pattern source.
    /// </summary>
    public partial class SourceHardwareResponse : ContextHardwareResponse
    {
        private ISourcePattern _LastPattern;

        internal SourceHardwareResponse(SourceInitObject init)
        {
            XMLInit = init;
            Delay = init.Delay;
            DisplayName = init.SourceInfo.Manufacture + " " + init.SourceInfo.Model;
        }

        public SourceInitObject XMLInit { get; private set; }
        public SourceDeviceInfo DeviceInfo { get { return XMLInit.SourceInfo; } }
        public CalPatternSource Source { get; internal set; }
        public bool IsIR { get { return XMLInit.IR; } }
        /// <summary>Player number of a DVD/IR source.</summary>
        public int PlayerID { get; set; }
        /// <summary>Wait, in seconds, after each pattern change.</summary>
        public double Delay { get; set; }
        public bool SupportsUpdate { get { return XMLInit.SupportsUpdate; } }
        public bool SupportsUserPatterns { get { return DeviceInfo.SupportsUserPatterns; } }
        public bool SupportsGetEdid { get { return DeviceInfo.SupportsGetEdid; } }
        /// <summary>Whether patterns are colour-managed through an ICC profile.</summary>
        public bool ICC_PatternsEnabled { get; set; }
        /// <summary>Version of an available firmware update, 0 when none.</summary>
        public double DeviceUpdateAvailableStatus { get { return Source.Driver.UpdateAvailable; } }

        /// <summary>The pattern shown last.</summary>
        public ISourcePattern LastPattern
        {
            get { return _LastPattern; }
            internal set
            {
                _LastPattern = value;
                OnPropertyChanged("LastPattern");
            }
        }

        public void InitiateUpdate(double version)
        {
            Source.InitiateUpdate(version);
        }

        protected override string Detail()
        {
            return Address(XMLInit);
        }
    }

    /// <summary>
    /// A connected display.
    /// </summary>
    public partial class DisplayHardwareResponse : ContextHardwareResponse
    {
        private string outputPath1D;
        private string outputPath3D;

        internal DisplayHardwareResponse(DisplayInitObject init)
        {
            XMLInit = init;
            DisplayName = init.DisplayInfo.Manufacture + " " + init.DisplayInfo.Model;
            MemoriesAvailable = new ObservableRangeCollection<MemorySetting>(init.MemoriesAvailable);
            int monitors = init.DisplayInfo.Setup.GridX * init.DisplayInfo.Setup.GridY;
            MonitorIDs = new[] { DisplayWallSegment.NotSet }.Concat(Enumerable.Range(1, monitors).Select(i => new DisplayControlValue(i.ToString(), i))).ToArray();
            WallSegments = new ObservableCollection<DisplayWallSegment>(Enumerable.Range(0, monitors).Select(i => new DisplayWallSegment()));
            Selected1DFormat = LutFormat.Text1D;
            SelectedCubeFormat = LutFormat.Cube;
        }

        public DisplayInitObject XMLInit { get; private set; }
        public DisplayDeviceInfo DeviceInfo { get { return XMLInit.DisplayInfo; } }
        public CalDisplay Display { get; internal set; }
        public DatapointSetDescription[] DataPointsAvailable { get { return DeviceInfo.DataPoints; } }
        public ObservableRangeCollection<MemorySetting> MemoriesAvailable { get; private set; }
        /// <summary>The displays of a video wall, each with its monitor ID.</summary>
        public ObservableCollection<DisplayWallSegment> WallSegments { get; private set; }
        /// <summary>The IDs a wall segment can be given: NotSet, then 1 to the number of segments.</summary>
        public DisplayControlValue[] MonitorIDs { get; private set; }
        public LutFormat Selected1DFormat { get; set; }
        public LutFormat SelectedCubeFormat { get; set; }
        /// <summary>Where a 1D calibration is written, without extension.</summary>
        public string OutputPath1D
        {
            get { return outputPath1D; }
            set { outputPath1D = value; OnPropertyChanged("OutputPath1D"); }
        }

        /// <summary>Where a 3D LUT is written, without extension.</summary>
        public string OutputPath3D
        {
            get { return outputPath3D; }
            set { outputPath3D = value; OnPropertyChanged("OutputPath3D"); }
        }

        /// <summary>True when this display was connected from the given definition.</summary>
        public bool BasedOnDeviceInfo(DisplayDeviceInfo info)
        {
            return info != null && info.Key == DeviceInfo.Key;
        }

        /// <summary>Restores the display's factory settings.</summary>
        public void InitDisplay()
        {
            Display.Reset();
        }

        protected override string Detail()
        {
            return Address(XMLInit);
        }
    }
}
