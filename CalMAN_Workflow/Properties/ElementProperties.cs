using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CalAppPlatform;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The child windows of a layout, to select or remove one.
    /// </summary>
    public partial class LayoutItemsProperty : PropertiesControlVM
    {
        private readonly Layout layout;

        public LayoutItemsProperty(Layout layout)
        {
            this.layout = layout;
        }

        public ObservableCollection<ChildWindow> ChildWindows
        {
            get { return layout.ChildWindows; }
        }

        /// <summary>
        /// Makes window the active element, so the panel shows its properties.
        /// </summary>
        public void SelectWindow(ChildWindow window)
        {
            window.SelectThisWindow();
        }

        public void RemoveWIndow(ChildWindow window)
        {
            window.CloseWindow();
        }
    }

    /// <summary>
    /// The help topics an element's help points to, chosen among those of the help system.
    /// </summary>
    public partial class LayoutHelpSelectorProperty : PropertiesControlVM
    {
        private readonly IHelpContent help;

        public LayoutHelpSelectorProperty(IHelpContent help)
        {
            this.help = help;
        }

        /// <summary>
        /// The topics of the help system: the pages of its folder.
        /// </summary>
        public HelpTopic[] AvailableHelpTopics
        {
            get { return CalAppContext.RoboHelp.Topics; }
        }

        public ObservableCollection<HelpTopic> SelectedHelpTopics
        {
            get { return help.HelpTopics; }
        }
    }

    /// <summary>
    /// The pages of a report, to add or remove one.
    /// </summary>
    public partial class PageCountProperty : PropertiesControlVM
    {
        private readonly Report report;

        public PageCountProperty(Report report)
        {
            this.report = report;
        }

        /// <summary>
        /// Adds a page after the others, titled by its number, and selects it.
        /// </summary>
        public void AddReportPage()
        {
            var page = new ReportPage { TitleProp = new TitleProperty(Localizer.LOC("REPORT_PAGE") + " " + (report.History.Count + 1)) };
            report.History.Add(page);
            report.SelectedHistory = page;
        }

        /// <summary>
        /// Removes the selected page (the last when none is) and selects its neighbour; the
        /// last remaining page stays.
        /// </summary>
        public void RemoveReportPage()
        {
            if (report.History.Count > 1)
            {
                int index = report.History.IndexOf(report.SelectedHistory);
                report.History.RemoveAt(index < 0 ? report.History.Count - 1 : index);
                report.SelectedHistory = report.History[Math.Min(Math.Max(index, 0), report.History.Count - 1)];
            }
        }
    }

    /// <summary>
    /// The colour-space options an element's measurements use: those of its workflow.
    /// </summary>
    public partial class ColorspaceOptionsProperty : PropertiesControlVM
    {
        private readonly WorkflowComponent owner;

        public ColorspaceOptionsProperty(WorkflowComponent owner)
        {
            this.owner = owner;
        }

        public IOptions Options
        {
            get
            {
                var workflow = owner.ParentWorkflow as Workflow;
                return workflow == null ? null : workflow.ColorspaceOptions;
            }
        }

        public CalAppContext MainAppContext
        {
            get { return owner.MainAppContext; }
        }
    }

    /// <summary>
    /// The action string of a button window.
    /// </summary>
    public partial class ButtonProperty : PropertiesControlVM
    {
        private readonly ActionButtonWindow window;

        public ButtonProperty(ActionButtonWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Lets the user build the button's action string.
        /// </summary>
        public void PromptNewLogicAction()
        {
            window.ActionString = ActionLogicBaseProperty.PromptAction(window.WorkflowParent == null ? null : window.WorkflowParent.MainAppContext, window.ActionString);
        }
    }

    /// <summary>
    /// The image an image window shows, among its workflow's images.
    /// </summary>
    public partial class ImageProperty : PropertiesControlVM
    {
        private readonly ImageWindow window;

        public ImageProperty(ImageWindow window)
        {
            this.window = window;
        }

        public WorkflowImages Images
        {
            get { return window.ContainingWorkflow == null ? null : window.ContainingWorkflow.WorkflowImages; }
        }

        public WorkflowImage SelectedImage
        {
            get { return Images == null ? null : Images.FirstOrDefault(i => i.ID == window.ImageID); }
            set
            {
                window.ImageID = value == null ? null : value.ID;
                OnPropertyChanged("SelectedImage");
            }
        }
    }

    /// <summary>
    /// Opens the editor of a report's data sources.
    /// </summary>
    public partial class ReportSourceEditorProperty : PropertiesControlVM
    {
    }
}
