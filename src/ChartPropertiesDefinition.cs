/*
 * XML-serializable records that describe charts. Each ChartPropertiesDefinition holds an icon,
 * display text and a help document read from attributes, plus saved default window settings from a
 * Defaults element. ReadInXML deserializes a whole file into a list of these. ChartStyleDefinition
 * pairs a chart style with its display text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using CalMAN_Workflow;

namespace CalUI
{
    public class ChartPropertiesDefinition : INotifyPropertyChanged
    {
        [XmlAttribute("IconImage")]
        public string iconimage { get; set; }
        [XmlAttribute("EngUS")]
        public string engus { get; set; }

        [XmlElement("Defaults")]
        public ChildWindowSaved defaults { get; set; }
        [XmlAttribute("HelpDoc")]
        public string helpdoc { get; set; }

        /// <summary>
        /// The file's root must be the list element that XmlSerializer expects for
        /// List&lt;ChartPropertiesDefinition&gt;. Deserialization errors are rethrown with the file
        /// path as the message and the original as the inner exception. A missing file fails in the
        /// StreamReader, outside the try, and is not wrapped.
        /// </summary>
        public static List<ChartPropertiesDefinition> ReadInXML(string file)
        {
            List<ChartPropertiesDefinition> xmlData;
            using (TextReader reader = new StreamReader(file))
            {
                XmlSerializer xml = new XmlSerializer(typeof(List<ChartPropertiesDefinition>));
                try
                {
                    xmlData = (List<ChartPropertiesDefinition>)xml.Deserialize(reader);
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(file, e);
                }

                reader.Close();
            }
            return xmlData;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public ChartPropertiesDefinition()
        {
        }
    }

    public class ChartStyleDefinition
    {
        [XmlAttribute("ChartStyle")]
        public ChartStyle chartstyle;
        [XmlAttribute("EngUS")]
        public string engus;

        /// <summary>
        /// Returns the English text, so lists and combo boxes show it directly.
        /// </summary>
        public override string ToString()
        {
            return engus;
        }
    }
}
