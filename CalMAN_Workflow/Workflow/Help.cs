using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// An element the user can make active (a workflow entry or a child window); the property
    /// and help panels show the active one.
    /// </summary>
    public interface IActivate
    {
        string ElementName { get; }

        ReadOnlyObservableCollection<PropertiesControlVM> PropertyList { get; }

        IHelpContent HelpContent { get; }
    }

    /// <summary>
    /// Whether an element's help holds any text.
    /// </summary>
    public enum HelpContentType
    {
        Invalid,
        RTF
    }

    /// <summary>
    /// The help of an element: rich text and the help topics it points to.
    /// </summary>
    public interface IHelpContent : INotifyPropertyChanged
    {
        byte[] RTF_File { get; set; }

        ObservableCollection<HelpTopic> HelpTopics { get; }
    }

    /// <summary>
    /// A topic of the program's help system.
    /// </summary>
    public class HelpTopic
    {
        public HelpTopic()
        {
        }

        public HelpTopic(string topicID)
        {
            TopicID = topicID;
        }

        [XmlAttribute]
        public string TopicID { get; set; }

        /// <summary>
        /// Topics are the same when their ids are.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as HelpTopic;
            return other != null && other.TopicID == TopicID;
        }

        public override int GetHashCode()
        {
            return TopicID == null ? 0 : TopicID.GetHashCode();
        }

        public override string ToString()
        {
            return TopicID;
        }
    }

    /// <summary>
    /// An element's help as the workflow file holds it.
    /// </summary>
    public class HelpContent_ElementBase_XML
    {
        private readonly ObservableCollection<HelpTopic> helpTopics = new ObservableCollection<HelpTopic>();

        [XmlAttribute]
        public HelpContentType ContentType { get; set; }

        public byte[] RTF_File { get; set; }

        public ObservableCollection<HelpTopic> HelpTopics
        {
            get { return helpTopics; }
        }

        /// <summary>
        /// Whether the help holds neither text nor topics.
        /// </summary>
        internal bool IsEmpty
        {
            get { return ContentType == HelpContentType.Invalid && helpTopics.Count == 0; }
        }
    }

    /// <summary>
    /// The help of an element, edited in the help panel and kept in its saved form.
    /// </summary>
    public class BasicHelpContent : SimpleDependencyObject, IHelpContent
    {
        private readonly HelpContent_ElementBase_XML content;

        public BasicHelpContent(HelpContent_ElementBase_XML content)
        {
            this.content = content;
        }

        /// <summary>
        /// The help text (RTF); storing text marks the content as RTF, storing none as Invalid.
        /// </summary>
        public byte[] RTF_File
        {
            get { return content.RTF_File; }
            set
            {
                content.RTF_File = value;
                content.ContentType = (value == null || value.Length == 0) ? HelpContentType.Invalid : HelpContentType.RTF;
                OnPropertyChanged("RTF_File");
            }
        }

        public ObservableCollection<HelpTopic> HelpTopics
        {
            get { return content.HelpTopics; }
        }
    }

    /// <summary>
    /// The program's help system: a folder of topic pages, "TopicID.htm" each.
    /// </summary>
    public class HelpSystem
    {
        public HelpSystem()
        {
            HelpFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
        }

        public string HelpFolder { get; set; }

        /// <summary>
        /// The topics of the help system: the pages of its folder.
        /// </summary>
        public HelpTopic[] Topics
        {
            get
            {
                return Directory.Exists(HelpFolder) ? Directory.GetFiles(HelpFolder, "*.htm").Select(f => new HelpTopic(Path.GetFileNameWithoutExtension(f))).OrderBy(t => t.TopicID).ToArray() : new HelpTopic[0];
            }
        }

        /// <summary>
        /// Opens the page of a topic in the system's browser; the user is told when it is missing.
        /// </summary>
        public void OpenHelpTopic(string topicID)
        {
            string page = Path.Combine(HelpFolder, topicID + ".htm");
            if (File.Exists(page))
            {
                Process.Start(page);
            }
            else
            {
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("HELP_TOPIC_MISSING").Replace("{0}", topicID), string.Empty, MessageBoxIcon.Information);
            }
        }

        public void OpenHelpTopic(HelpTopicType topic)
        {
            OpenHelpTopic(topic.ToString());
        }
    }

    public partial class CalAppContext
    {
        private static readonly HelpSystem roboHelp = new HelpSystem();

        /// <summary>
        /// The help system the help panel and settings pages open topics in.
        /// </summary>
        public static HelpSystem RoboHelp
        {
            get { return roboHelp; }
        }
    }
}
