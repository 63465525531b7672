using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The online services the program downloads from.
    /// </summary>
    public enum ConnectionTypes
    {
        /// <summary>Enhanced meter profiles, "&lt;serial&gt;f.xml", for USB colorimeters.</summary>
        Argyll,
        /// <summary>Enhanced meter profiles, "&lt;serial&gt;f.xml".</summary>
        Meter
    }

    /// <summary>
    /// Where a service is: the base address its files are requested under.
    /// </summary>
    public class Connection
    {
        [XmlAttribute]
        public ConnectionTypes Type { get; set; }

        /// <summary>The base address, ending with its separator.</summary>
        [XmlAttribute]
        public string URI { get; set; }
    }

    public partial class AppSettings
    {
        /// <summary>
        /// The service addresses, kept in the settings file.
        /// </summary>
        public List<Connection> Connections { get; set; }
    }

    public abstract partial class CalAppContext
    {
        /// <summary>
        /// The services of the settings file, by the name of their type.
        /// </summary>
        public Dictionary<string, Connection> Connections
        {
            get { return (CurrentAppSettings.Connections ?? new List<Connection>()).GroupBy(c => c.Type.ToString()).ToDictionary(g => g.Key, g => g.Last()); }
        }

        /// <summary>
        /// Opens the meter finder.
        /// </summary>
        public void ShowFindMeter()
        {
            UI_Provider.Provider.ShowFindMeter(this);
        }
    }
}

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        /// <summary>
        /// Lets the user search for meters and connect them; returns when the search ends.
        /// </summary>
        void ShowFindMeter(CalMAN_Workflow.CalAppContext appContext);
    }
}
