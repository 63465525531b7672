using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The online version file (brand key VersionURL):
    /// &lt;VersionRoot&gt;&lt;Items&gt;&lt;Item Key="product" Version="1.2.3.4" VersionInformation="url"/&gt;...
    /// </summary>
    public class VersionRoot
    {
        public VersionRoot()
        {
            Items = new List<VersionItem>();
        }

        [XmlArrayItem("Item")]
        public List<VersionItem> Items { get; set; }
    }

    /// <summary>
    /// The newest version of one product and the page that tells about it.
    /// </summary>
    public class VersionItem
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string VersionInformation { get; set; }
    }
}
