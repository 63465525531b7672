using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What workflows and report workflows share: their images, the canvas size they were
    /// designed at and the file they came from.
    /// </summary>
    public partial class WorkflowBase : WorkflowComponent
    {
        private readonly WorkflowImages workflowImages = new WorkflowImages();

        public WorkflowBase()
        {
            OriginalWindowWidth = DefaultCanvasWidth;
            OriginalWindowHeight = DefaultCanvasHeight;
        }

        /// <summary>
        /// The canvas size new workflows are designed at (set from the brand file at start-up).
        /// </summary>
        public static int DefaultCanvasWidth = 1024;

        public static int DefaultCanvasHeight = 768;

        public double OriginalWindowWidth { get; set; }

        public double OriginalWindowHeight { get; set; }

        public WorkflowImages WorkflowImages
        {
            get { return workflowImages; }
        }

        /// <summary>
        /// The images with a fixed role (e.g. COMPANY_LOGO), kept among WorkflowImages.
        /// </summary>
        [XmlIgnore]
        public WorkflowImages NamedImages
        {
            get { return workflowImages; }
        }

        /// <summary>
        /// The file this workflow was last loaded from or saved to.
        /// </summary>
        [XmlIgnore]
        public string WorkflowFileName { get; set; }

        /// <summary>
        /// The context that holds this as its current workflow.
        /// </summary>
        internal CalAppContext AppContext { get; set; }

        /// <summary>
        /// Every child window on the workflow's pages.
        /// </summary>
        public virtual IEnumerable<ChildWindow> GetAllChildWindows()
        {
            return Enumerable.Empty<ChildWindow>();
        }
    }

    /// <summary>
    /// A report: a workflow of report pages, made from a workflow.
    /// </summary>
    public partial class ReportWorkflow : WorkflowBase
    {
        /// <summary>
        /// The file the report came from: the report file, or the workflow (template) it was
        /// made from.
        /// </summary>
        public string OriginalWorkflowBaseFullPath { get; set; }
    }
}
