using System.Windows.Forms;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Whether a value is shown as it is or relative to its reference.
    /// </summary>
    public partial class AbsoluteRelProperty : PropertiesControlVM
    {
        private bool isRelative;

        public bool IsRelative
        {
            get { return isRelative; }
            set { Set(ref isRelative, value, "IsRelative"); }
        }
    }

    /// <summary>
    /// How a data field fits its value into the window. IsEnabled is false while the field's
    /// kind fixes the scaling.
    /// </summary>
    public partial class ScalingProperty : PropertiesControlVM
    {
        private ScalingTypes selectedScaling;
        private double multiLineHeightLike = 26.5;
        private bool isEnabled = true;

        public ScalingTypes SelectedScaling
        {
            get { return selectedScaling; }
            set { Set(ref selectedScaling, value, "SelectedScaling"); }
        }

        /// <summary>
        /// The line height of multi-line text, from which its font size is worked out.
        /// </summary>
        public double MultiLineHeightLike
        {
            get { return multiLineHeightLike; }
            set { Set(ref multiLineHeightLike, value, "MultiLineHeightLike"); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(ref isEnabled, value, "IsEnabled"); }
        }
    }

    /// <summary>
    /// The page size of a report, in 1/96 inch (US Letter by default). Turning the page to or
    /// from landscape swaps width and height, so the width is the larger side in landscape.
    /// </summary>
    public partial class PageSizeProperty : PropertiesControlVM
    {
        private int pageWidth = 816;
        private int pageHeight = 1056;
        private bool isLandscape;

        public int PageWidth
        {
            get { return pageWidth; }
            set { Set(ref pageWidth, value, "PageWidth"); }
        }

        public int PageHeight
        {
            get { return pageHeight; }
            set { Set(ref pageHeight, value, "PageHeight"); }
        }

        public bool IsLandscape
        {
            get { return isLandscape; }
            set
            {
                if (Set(ref isLandscape, value, "IsLandscape") && (pageWidth > pageHeight) != value)
                {
                    int width = pageWidth;
                    PageWidth = pageHeight;
                    PageHeight = width;
                }
            }
        }
    }

    /// <summary>
    /// The place of a window's control in the tab order.
    /// </summary>
    public partial class TabStopProperty : PropertiesControlVM
    {
        private int tabIndex;
        private bool isTabStop = true;

        public int TabIndex
        {
            get { return tabIndex; }
            set { Set(ref tabIndex, value, "TabIndex"); }
        }

        public bool IsTabStop
        {
            get { return isTabStop; }
            set { Set(ref isTabStop, value, "IsTabStop"); }
        }
    }

    /// <summary>
    /// How a window's text is aligned.
    /// </summary>
    public partial class TextAlignmentProperty : PropertiesControlVM
    {
        private TextAlignment textAlignment;

        public TextAlignment TextAlignment
        {
            get { return textAlignment; }
            set { Set(ref textAlignment, value, "TextAlignment"); }
        }
    }

    /// <summary>
    /// The text a window shows.
    /// </summary>
    public partial class TextContentProperty : PropertiesControlVM
    {
        private string text;

        public string Text
        {
            get { return text; }
            set { Set(ref text, value, "Text"); }
        }
    }

    /// <summary>
    /// The version of a workflow.
    /// </summary>
    public partial class WorkflowVersionProperty : PropertiesControlVM
    {
        private string version;

        public string Version
        {
            get { return version; }
            set { Set(ref version, value, "Version"); }
        }
    }

    /// <summary>
    /// The tool tip of a window.
    /// </summary>
    public partial class ToolTipProperty : PropertiesControlVM
    {
        private string toolTip;

        public string ToolTip
        {
            get { return toolTip; }
            set { Set(ref toolTip, value, "ToolTip"); }
        }
    }

    /// <summary>
    /// The kind of run a window's data or commands belong to.
    /// </summary>
    public partial class RunTypeProperty : PropertiesControlVM
    {
        private RunType selectedRunType;

        public RunType SelectedRunType
        {
            get { return selectedRunType; }
            set { Set(ref selectedRunType, value, "SelectedRunType"); }
        }
    }

    /// <summary>
    /// A file an element uses, picked by the user.
    /// </summary>
    public partial class FileSelectorProperty : PropertiesControlVM
    {
        private string filePath;

        public string FilePath
        {
            get { return filePath; }
            set { Set(ref filePath, value, "FilePath"); }
        }

        /// <summary>
        /// Asks the user for the file, starting at the current one; a cancel keeps it.
        /// </summary>
        public void PromptNewFile()
        {
            using (var dialog = new OpenFileDialog { FileName = filePath })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    FilePath = dialog.FileName;
                }
            }
        }
    }
}
