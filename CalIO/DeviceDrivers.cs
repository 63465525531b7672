using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Cal.CalIO
{
    /// <summary>
    /// A meter driver. One instance drives one meter unit.
    /// </summary>
    public interface IMeterDriver : IDisposable
    {
        MeterDeviceInfo Definition { get; }
        /// <summary>Serial numbers of the units of this type attached over USB.</summary>
        string[] FindUSB();
        /// <summary>Connects the unit the init object names; false when it does not answer.</summary>
        bool Open(MeterInitObject init);
        /// <summary>Reads X, Y, Z in cd/m².</summary>
        double[] ReadXYZ();
        /// <summary>The spectral radiance of the last reading (W/(sr·m²·nm), 380 to 780 nm in 5 nm steps); null when the meter measures no spectra.</summary>
        double[] Spectrum { get; }
        void DarkCalibrate();
        /// <summary>Path of the unit's calibration certificate, or null.</summary>
        string CertificatePath { get; }
    }

    /// <summary>
    /// A pattern source driver.
    /// </summary>
    public interface ISourceDriver : IDisposable
    {
        SourceDeviceInfo Definition { get; }
        bool Open(SourceInitObject init);
        /// <summary>Shows a window of the given RGB code values, covering windowSize percent of the screen.</summary>
        void ShowPattern(int red, int green, int blue, bool is8Bit, bool isVideoLevel, double windowSize);
        /// <summary>Shows a pattern stored in the device; false when the device has no such pattern.</summary>
        bool ShowSpecialtyPattern(string command, string key);
        /// <summary>The EDID of the sink, as hex text.</summary>
        string GetEdid();
        void ClearUserPatterns();
        /// <summary>Version of an available firmware update, 0 when none.</summary>
        double UpdateAvailable { get; }
        void InitiateUpdate(double version);
    }

    /// <summary>
    /// A display driver.
    /// </summary>
    public interface IDisplayDriver : IDisposable
    {
        DisplayDeviceInfo Definition { get; }
        bool Open(DisplayInitObject init);
        string SerialNumber { get; }
        /// <summary>The display's adjustable settings; their values are read with GetValue/GetText.</summary>
        IList<DynamicControl> CreateControls();
        double GetValue(string key);
        void SetValue(string key, double value);
        string GetText(string key);
        void SetText(string key, string text);
        /// <summary>Loads per-channel curves: R, G and B arrays of outputs 0..1 for evenly spaced inputs.</summary>
        void Load1DLut(double[][] lut);
        /// <summary>Restores the factory settings.</summary>
        void Reset();
    }

    /// <summary>
    /// Finds the device drivers: types implementing IMeterDriver, ISourceDriver or IDisplayDriver
    /// with a public parameterless constructor, in the assemblies that reference CalIO, loaded or
    /// beside the application.
    /// </summary>
    public static class DeviceDrivers
    {
        private static readonly object locker = new object();
        private static List<Type> driverTypes;
        private static Dictionary<Type, HardwareDeviceInfo> definitions;

        /// <summary>Meter definitions by product ID.</summary>
        public static Dictionary<int, MeterDeviceInfo> SupportedMeters
        {
            get { return Definitions<MeterDeviceInfo>(typeof(IMeterDriver)).ToDictionary(d => d.Value); }
        }

        /// <summary>Source definitions by key.</summary>
        public static Dictionary<string, SourceDeviceInfo> SupportedSources
        {
            get { return Definitions<SourceDeviceInfo>(typeof(ISourceDriver)).ToDictionary(d => d.Key); }
        }

        /// <summary>Display definitions by key.</summary>
        public static Dictionary<string, DisplayDeviceInfo> SupportedDisplays
        {
            get { return Definitions<DisplayDeviceInfo>(typeof(IDisplayDriver)).ToDictionary(d => d.Key); }
        }

        /// <summary>Makers of serial or network meters, one entry per maker with the OR of their masks.</summary>
        public static SerialMeterManufacturer[] SupportedSerialMeters
        {
            get
            {
                return Definitions<MeterDeviceInfo>(typeof(IMeterDriver)).Where(d => d.SerialMask != 0).GroupBy(d => d.Manufacture)
                    .Select(g => new SerialMeterManufacturer { Name = g.Key, Value = g.Aggregate(0, (m, d) => m | d.SerialMask).ToString(), UsesIPAddress = g.Any(d => d.UsesIPAddress) })
                    .ToArray();
            }
        }

        /// <summary>A new driver of the given interface whose definition has the given ID, or null.</summary>
        internal static T Create<T>(int id) where T : class
        {
            Type type = Types().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && definitions[t].Value == id);
            return type == null ? null : (T)Activator.CreateInstance(type);
        }

        private static IEnumerable<D> Definitions<D>(Type driver) where D : HardwareDeviceInfo
        {
            return Types().Where(driver.IsAssignableFrom).Select(t => (D)definitions[t]);
        }

        private static List<Type> Types()
        {
            lock (locker)
            {
                if (driverTypes == null)
                {
                    Scan();
                }
                return driverTypes;
            }
        }

        private static void Scan()
        {
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName == name.FullName))
                        Assembly.Load(name);
                }
                catch (Exception)
                {
                    // Not a loadable assembly: it holds no drivers.
                }
            }

            string calIO = typeof(DeviceDrivers).Assembly.GetName().Name;
            Type[] contracts = { typeof(IMeterDriver), typeof(ISourceDriver), typeof(IDisplayDriver) };
            driverTypes = new List<Type>();
            definitions = new Dictionary<Type, HardwareDeviceInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && a.GetReferencedAssemblies().Any(r => r.Name == calIO)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(t => t.IsClass && !t.IsAbstract && contracts.Any(c => c.IsAssignableFrom(t)) && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    using (IDisposable driver = (IDisposable)Activator.CreateInstance(type))
                    {
                        definitions[type] = (HardwareDeviceInfo)contracts.First(c => c.IsAssignableFrom(type)).GetProperty("Definition").GetValue(driver, null);
                    }
                    driverTypes.Add(type);
                }
            }
        }
    }
}
