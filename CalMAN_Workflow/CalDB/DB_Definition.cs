using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Cal.CalDB
{
    /// <summary>
    /// A named set of texts for the database's column names, e.g.
    /// &lt;Definition Name="..."&gt;&lt;Column Name="Client_Name"&gt;Customer&lt;/Column&gt;&lt;/Definition&gt;.
    /// </summary>
    public class DB_Definition
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Column")]
        public List<DB_Column> Columns { get; set; } = new List<DB_Column>();

        /// <summary>
        /// The text for a column name; the name itself when the definition has none.
        /// </summary>
        public string Localize(string columnName)
        {
            DB_Column column = Columns.FirstOrDefault(c => c.Name == columnName);
            return column == null ? columnName : column.Text;
        }

        /// <summary>
        /// The column name a text stands for; the text itself when the definition has none.
        /// </summary>
        public string Delocalize(string text)
        {
            DB_Column column = Columns.FirstOrDefault(c => c.Text == text);
            return column == null ? text : column.Name;
        }
    }

    /// <summary>
    /// One column name and its text.
    /// </summary>
    public class DB_Column
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// The definitions file: the definitions the user picks from and the one used for names the
    /// picked one lacks.
    /// </summary>
    public class DB_Definitions
    {
        [XmlElement("Definition")]
        public List<DB_Definition> Definitions { get; set; } = new List<DB_Definition>();

        public DB_Definition DefaultDefinition { get; set; }
    }
}
