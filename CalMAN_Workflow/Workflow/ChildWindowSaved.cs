using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A child window in its saved form: an element named after the window's class, with a
    /// Type attribute (the class's full name) and the window's members. The workflow file holds
    /// windows this way, and a window copied as a design element goes to the clipboard this way.
    /// </summary>
    [Serializable]
    public class ChildWindowSaved : IXmlSerializable
    {
        private string xml;

        public ChildWindowSaved()
        {
        }

        internal ChildWindowSaved(ChildWindow window)
        {
            XElement data = WorkflowLoadSave.ToXml(window);
            data.SetAttributeValue("Type", window.GetType().FullName);
            xml = data.ToString();
        }

        /// <summary>
        /// A new window made from the saved form; null when there is none or its class is
        /// unknown.
        /// </summary>
        public ChildWindow Restore()
        {
            if (xml == null)
            {
                return null;
            }
            XElement data = XElement.Parse(xml);
            string typeName = (string)data.Attribute("Type");
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName ?? string.Empty)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(ChildWindow).IsAssignableFrom(type))
            {
                AppLogger.LogMessage(LoggingCategory.Error, "Unknown child window type " + typeName);
                return null;
            }
            return (ChildWindow)WorkflowLoadSave.FromXml(type, data);
        }

        internal static ChildWindowSaved[] Save(IEnumerable<ChildWindow> windows)
        {
            return windows.Select(w => w.GetXMLData()).ToArray();
        }

        internal static void Restore(ObservableCollection<ChildWindow> windows, ChildWindowSaved[] saved)
        {
            windows.Clear();
            foreach (ChildWindow window in (saved ?? new ChildWindowSaved[0]).Select(s => s.Restore()).Where(w => w != null))
            {
                windows.Add(window);
            }
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            XElement window = ((XElement)XNode.ReadFrom(reader)).Elements().FirstOrDefault();
            xml = window == null ? null : window.ToString();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (xml != null)
            {
                XElement.Parse(xml).WriteTo(writer);
            }
        }
    }
}
