using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A chapter of a calibration disc and the remote commands that reach it from the disc menu.
    /// </summary>
    public class DiscChapter
    {
        private ObservableCollection<DVDCommands> commands = new ObservableCollection<DVDCommands>();

        public string Name { get; set; }

        public ObservableCollection<DVDCommands> Commands
        {
            get { return commands; }
            set { commands = value ?? new ObservableCollection<DVDCommands>(); }
        }
    }

    /// <summary>
    /// The chapters of the disc a disc player shows patterns from, kept in "DiscIR.xml" of the
    /// user data folder.
    /// </summary>
    public class DiscIR_Set
    {
        private ObservableCollection<DiscChapter> chapters = new ObservableCollection<DiscChapter>();

        public ObservableCollection<DiscChapter> Chapters
        {
            get { return chapters; }
            set { chapters = value ?? new ObservableCollection<DiscChapter>(); }
        }

        public static DiscIR_Set Load(string userDataDir)
        {
            string path = Path.Combine(userDataDir, "DiscIR.xml");
            if (!File.Exists(path))
            {
                return new DiscIR_Set();
            }
            using (var stream = File.OpenRead(path))
                return (DiscIR_Set)new XmlSerializer(typeof(DiscIR_Set)).Deserialize(stream);
        }

        public void Save(string userDataDir)
        {
            Directory.CreateDirectory(userDataDir);
            using (var stream = File.Create(Path.Combine(userDataDir, "DiscIR.xml")))
                new XmlSerializer(typeof(DiscIR_Set)).Serialize(stream, this);
        }
    }

    /// <summary>
    /// A disc IR editor on a layout.
    /// </summary>
    public partial class DiscIR_EditorWindow : ChildWindow
    {
        public DiscIR_EditorWindow() : base(ChildWindowTypes.Disc_IR_Editor)
        {
        }
    }
}
