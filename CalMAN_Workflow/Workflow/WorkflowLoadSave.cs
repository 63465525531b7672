using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Reads and writes workflow files and asks the user for them. A workflow file (.cwfx: the
    /// design; .cdfx: the design with its data histories) is the XML serialization of the
    /// Workflow, child windows in their ChildWindowSaved form. An encrypted file is "WFE1",
    /// a 16-byte IV and the AES-encrypted UTF-8 XML; a plain one is the XML itself.
    /// </summary>
    public partial class WorkflowLoadSave
    {
        public const string WorkflowExtension = ".cwfx";
        public const string DataExtension = ".cdfx";
        public const string LayoutExtension = ".clfx";

        private static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();
        private static readonly XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
        private static readonly byte[] magic = Encoding.ASCII.GetBytes("WFE1");
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("workflow file"));

        private readonly CalAppContext context;
        private ReadOnlyCollection<WorkflowInfo> availableWorkflows;

        public WorkflowLoadSave(CalAppContext context)
        {
            this.context = context;
            WorkflowPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workflows") + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The folder of the program's workflows, ending in a separator; action strings name
        /// files relative to it.
        /// </summary>
        public string WorkflowPath { get; set; }

        /// <summary>
        /// The workflows in WorkflowPath, each with its sub-folder as category.
        /// </summary>
        public ReadOnlyCollection<WorkflowInfo> AvailableWorkflows
        {
            get
            {
                return availableWorkflows ?? (availableWorkflows = ListFiles(WorkflowPath, WorkflowExtension));
            }
        }

        /// <summary>
        /// The files of an extension in folder and its sub-folders, each with its sub-folder as
        /// category.
        /// </summary>
        internal static ReadOnlyCollection<WorkflowInfo> ListFiles(string folder, string extension)
        {
            string root = folder.TrimEnd(Path.DirectorySeparatorChar);
            IEnumerable<string> files = Directory.Exists(root) ? Directory.GetFiles(root, "*" + extension, SearchOption.AllDirectories).OrderBy(f => f) : Enumerable.Empty<string>();
            return new ReadOnlyCollection<WorkflowInfo>(files.Select(f => new WorkflowInfo(f, Path.GetDirectoryName(f).Substring(root.Length).Trim(Path.DirectorySeparatorChar))).ToList());
        }

        /// <summary>
        /// Makes the workflow in path the context's current one, selecting the layout at
        /// layoutIndex (counted through all categories; -1 for the first). On failure the user
        /// is told and the current workflow stays.
        /// </summary>
        public bool LoadWorkFlowFromFile(string path, int layoutIndex, WorkflowSaveRestoreTypes loadType)
        {
            Workflow workflow;
            try
            {
                workflow = ReadWithSplash(path, loadType);
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("WORKFLOW_LOAD_ERROR").Replace("{0}", path), string.Empty, MessageBoxIcon.Error);
                return false;
            }
            context.CurrentWorkflow = workflow;
            context.CurrentAppSettings.UI_Preferences.LastWorkflowPath = path;
            Layout layout = workflow.LayoutCategories.SelectMany(c => c.Layouts).ElementAtOrDefault(layoutIndex);
            if (layout != null)
            {
                layout._Select();
            }
            return true;
        }

        /// <summary>
        /// Reads the workflow on a worker thread while the user interface's status window shows
        /// the file (directly when there is no user interface).
        /// </summary>
        private static Workflow ReadWithSplash(string path, WorkflowSaveRestoreTypes loadType)
        {
            IWorkflowStatusSplash splash = UI_Provider.Provider == null ? null : UI_Provider.Provider.NewWorkflowSplash();
            if (splash == null)
            {
                return ReadWorkflow(path, loadType);
            }
            Workflow workflow = null;
            Exception error = null;
            using (splash)
            {
                splash.SetWork((sender, e) =>
                {
                    var work = (WorkflowStatusSplashArg)e.Argument;
                    work.sender.Status = Path.GetFileName((string)work.arg);
                    try
                    {
                        workflow = ReadWorkflow((string)work.arg, work.restoreType);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    e.Result = error == null;
                }, path, loadType);
                splash.ShowDialog();
            }
            if (error != null)
            {
                throw error;
            }
            return workflow;
        }

        /// <summary>
        /// Saves workflow to path; only Full keeps the data histories. The user is told of a
        /// failure.
        /// </summary>
        public bool SaveWorkflowToFile(Workflow workflow, string path, WorkflowSaveRestoreTypes saveType, bool encrypted)
        {
            try
            {
                WriteWorkflow(workflow, path, saveType, encrypted);
                return true;
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("WORKFLOW_SAVE_ERROR").Replace("{0}", path), string.Empty, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Reads a workflow file (plain or encrypted); unless loadType is Full, each layout
        /// starts with one empty data history.
        /// </summary>
        public static Workflow ReadWorkflow(string path, WorkflowSaveRestoreTypes loadType)
        {
            XElement data = ReadFile(path);
            if (loadType != WorkflowSaveRestoreTypes.Full)
            {
                data.Descendants("DataHistory").Remove();
            }
            var workflow = WorkflowComponent.FromSaveData<Workflow>(data);
            workflow.WorkflowFileName = path;
            workflow.MarkSaved();
            workflow.IsDataDirty = false;
            return workflow;
        }

        /// <summary>
        /// The XML of a plain or encrypted file.
        /// </summary>
        internal static XElement ReadFile(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            string xml;
            if (bytes.Take(magic.Length).SequenceEqual(magic))
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    aes.IV = bytes.Skip(magic.Length).Take(16).ToArray();
                    int start = magic.Length + 16;
                    using (var reader = new StreamReader(new CryptoStream(new MemoryStream(bytes, start, bytes.Length - start), aes.CreateDecryptor(), CryptoStreamMode.Read), Encoding.UTF8))
                    {
                        xml = reader.ReadToEnd();
                    }
                }
            }
            else
            {
                xml = Encoding.UTF8.GetString(bytes);
            }
            return XDocument.Parse(xml.TrimStart('\uFEFF')).Root;
        }

        /// <summary>
        /// Writes a workflow file; only Full keeps the data histories.
        /// </summary>
        public static void WriteWorkflow(Workflow workflow, string path, WorkflowSaveRestoreTypes saveType, bool encrypted)
        {
            WriteFile(workflow.GetSaveData(saveType), path, encrypted);
            workflow.WorkflowFileName = path;
            workflow.MarkSaved();
            if (saveType == WorkflowSaveRestoreTypes.Full)
            {
                workflow.IsDataDirty = false;
            }
        }

        /// <summary>
        /// Writes XML to a file, encrypted or plain.
        /// </summary>
        internal static void WriteFile(XElement data, string path, bool encrypted)
        {
            byte[] xml = Encoding.UTF8.GetBytes(data.ToString());
            using (FileStream file = File.Create(path))
            {
                if (encrypted)
                {
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = key;
                        aes.GenerateIV();
                        file.Write(magic, 0, magic.Length);
                        file.Write(aes.IV, 0, aes.IV.Length);
                        using (var crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            crypto.Write(xml, 0, xml.Length);
                        }
                    }
                }
                else
                {
                    file.Write(xml, 0, xml.Length);
                }
            }
        }

        public bool PromptLoadWorkflowFileName(out string fileName)
        {
            return PromptFileName(true, WorkflowExtension, null, out fileName);
        }

        public bool PromptCdfxFileName(out string fileName)
        {
            return PromptFileName(true, DataExtension, null, out fileName);
        }

        /// <summary>
        /// Asks for a file of the given extension, starting in the workflow folder; the language
        /// table's "FILES_CWFX" (and so on) names the file type in the dialog's filter.
        /// </summary>
        internal bool PromptFileName(bool open, string extension, string initialName, out string fileName)
        {
            using (FileDialog dialog = open ? (FileDialog)new OpenFileDialog() : new SaveFileDialog())
            {
                dialog.Filter = string.Format("{0} (*{1})|*{1}", Localizer.LOC("FILES" + extension.Replace('.', '_').ToUpperInvariant()), extension);
                dialog.InitialDirectory = WorkflowPath;
                dialog.FileName = initialName;
                fileName = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
            return fileName != null;
        }

        /// <summary>
        /// Exports a layout to a layout file the user names.
        /// </summary>
        public void SaveLayout(Layout layout)
        {
            string fileName;
            if (PromptFileName(false, LayoutExtension, layout.TitleProp.Title, out fileName))
            {
                new XML_Layout(layout.GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow)).Write(fileName);
            }
        }

        /// <summary>
        /// Adds the layout of a layout file the user picks to category.
        /// </summary>
        public void AddLayout(LayoutCategory category)
        {
            string fileName;
            if (PromptFileName(true, LayoutExtension, null, out fileName))
            {
                category.AddNewLayout(XML_Layout.Read(fileName).Data);
            }
        }

        internal static XElement ToXml(object item)
        {
            var text = new StringWriter();
            Serializer(item.GetType()).Serialize(text, item, noNamespaces);
            return XElement.Parse(text.ToString());
        }

        internal static object FromXml(Type type, XElement data)
        {
            return Serializer(type).Deserialize(new StringReader(data.ToString()));
        }

        private static XmlSerializer Serializer(Type type)
        {
            lock (serializers)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(type, out serializer))
                {
                    serializers[type] = serializer = new XmlSerializer(type);
                }
                return serializer;
            }
        }
    }

    /// <summary>
    /// A workflow file of the program's workflow folder.
    /// </summary>
    public class WorkflowInfo
    {
        public WorkflowInfo(string path, string workflowCategory)
        {
            Path = path;
            WorkflowCategory = workflowCategory;
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        public string Name { get; private set; }

        public string Path { get; private set; }

        /// <summary>
        /// The sub-folder of the workflow folder the file is in.
        /// </summary>
        public string WorkflowCategory { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A layout in its saved form, as a layout file holds it or as listed for import.
    /// </summary>
    public class XML_Layout
    {
        public XML_Layout(XElement data)
        {
            Data = data;
        }

        public XElement Data { get; private set; }

        public static XML_Layout Read(string path)
        {
            return new XML_Layout(XElement.Load(path));
        }

        public void Write(string path)
        {
            Data.Save(path);
        }

        /// <summary>
        /// The layout's title.
        /// </summary>
        public override string ToString()
        {
            XElement title = Data.Element("TitleProp");
            return title == null ? string.Empty : (string)title.Element("Title");
        }
    }
}
