/*
 * Saves the connected hardware into settings and later turns it back into init objects for
 * reconnecting. RememberHardware copies each non-simulated meter's type, serial, port and IP from
 * the context manager's XMLInit data, along with the source's and the display's key, comm ID, port
 * and IP. The device-info properties are marked XmlIgnore, so they are never saved. They must be
 * set from the supported devices after loading, before the Get…Init methods combine them with the
 * saved fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    public partial class AppSettings
    {
        /// <summary>
        /// The meters that were connected when the program last closed.
        /// </summary>
        public List<RestoredMeter> RestoredMeters { get; set; }
        public RestoredSource RestoredSource { get; set; }
        public RestoredDisplay RestoredDisplay { get; set; }

        /// <summary>
        /// Records the connected hardware, so start-up can reconnect it.
        /// </summary>
        public void RememberHardware(ContextManager manager)
        {
            // Simulated meters are left out, so they are never reconnected. Each call replaces the
            // list, and with no real meters it is empty rather than null.
            RestoredMeters = manager.ConnectedMeterResponses.Where(m => !m.IsSimulated).Select(m => new RestoredMeter
            {
                MeterTypeID = m.XMLInit.MeterTypeID,
                MeterSerial = m.XMLInit.MeterSerial,
                CommPort = m.XMLInit.CommPort,
                IpAddress = m.XMLInit.IpAddress
            }).ToList();
            SourceHardwareResponse source = manager.SourceResponse;
            // With no source connected, this becomes null, so start-up finds no source to restore
            // instead of an older one.
            RestoredSource = source == null ? null : new RestoredSource
            {
                SourceKey = source.XMLInit.SourceKey,
                CommID = source.XMLInit.CommID,
                CommPort = source.XMLInit.CommPort,
                IP = source.XMLInit.IP
            };
            DisplayHardwareResponse display = manager.DisplayResponse;
            RestoredDisplay = display == null ? null : new RestoredDisplay
            {
                DisplayKey = display.XMLInit.DisplayKey,
                CommID = display.XMLInit.CommID,
                CommPort = display.XMLInit.CommPort,
                IP = display.XMLInit.IP
            };
        }
    }

    /// <summary>
    /// A meter to reconnect at start-up.
    /// </summary>
    public class RestoredMeter
    {
        public int MeterTypeID { get; set; }
        public string MeterSerial { get; set; }
        public int CommPort { get; set; }
        public string IpAddress { get; set; }

        /// <summary>
        /// The meter's definition, set from the supported meters before connecting.
        /// </summary>
        [XmlIgnore]
        public MeterDeviceInfo MeterDeviceInfo { get; set; }

        public MeterInitObject GetMeterInitObj()
        {
            // MeterDeviceInfo is passed as it stands; after the settings are read back it stays
            // null until the caller sets it.
            return new MeterInitObject(MeterTypeID, MeterSerial, MeterDeviceInfo) { CommPort = CommPort, IpAddress = IpAddress };
        }
    }

    /// <summary>
    /// A pattern source or display to reconnect at start-up: its key and connection.
    /// </summary>
    public abstract class RestoredDevice
    {
        /// <summary>
        /// Serialized with RestoredSource and RestoredDisplay and copied into their init objects.
        /// </summary>
        public int CommID { get; set; }
        public int CommPort { get; set; }
        public string IP { get; set; }
    }

    public class RestoredSource : RestoredDevice
    {
        public string SourceKey { get; set; }

        /// <summary>
        /// Not saved, so after loading it is null until set, like MeterDeviceInfo.
        /// </summary>
        [XmlIgnore]
        public SourceDeviceInfo SourceInfo { get; set; }

        public SourceInitObject GetSourceInitObject()
        {
            return new SourceInitObject(SourceKey, CommID, SourceInfo) { CommPort = CommPort, IP = IP };
        }
    }

    public class RestoredDisplay : RestoredDevice
    {
        public string DisplayKey { get; set; }

        [XmlIgnore]
        public DisplayDeviceInfo DisplayInfo { get; set; }

        public DisplayInitObject GetDisplayInitObject()
        {
            return new DisplayInitObject(DisplayKey, CommID, DisplayInfo) { CommPort = CommPort, IP = IP };
        }
    }
}
