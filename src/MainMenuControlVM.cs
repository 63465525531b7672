using System.Collections.Generic;
using System.Linq;
using CalAppPlatform;
using CalBinding;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// What the main menu lists: the workflows (and reports) that can be loaded; the report list
    /// follows the context's available reports.
    /// </summary>
    public partial class MainMenuControlVM : SimpleDependencyObject
    {
        private readonly CalAppContext context;

        public MainMenuControlVM(CalAppContext context)
        {
            this.context = context;
            context.AvailableReports.PropertyChanged += (sender, e) => OnPropertyChanged("ReportMenuItems");
        }

        /// <summary>
        /// The built-in workflows, then an entry that browses for a file.
        /// </summary>
        public List<WorkflowMenuItemInfo> WorkflowMenuItems
        {
            get
            {
                var items = context.WFLoadSave.AvailableWorkflows.Select(info => new WorkflowMenuItemInfo(info)).ToList();
                items.Add(WorkflowMenuItemInfo.Browse());
                return items;
            }
        }
    }

    /// <summary>
    /// One entry of a load menu: a workflow file, or the entry that browses for one.
    /// </summary>
    public partial class WorkflowMenuItemInfo
    {
        public WorkflowMenuItemInfo(WorkflowInfo info)
        {
            Info = info;
            Name = info.Name;
        }

        private WorkflowMenuItemInfo()
        {
        }

        public static WorkflowMenuItemInfo Browse()
        {
            return new WorkflowMenuItemInfo { IsBrowse = true, Name = Localizer.LOC("BROWSE") };
        }

        public string Name { get; set; }

        /// <summary>
        /// The workflow file; null for the browse entry.
        /// </summary>
        public WorkflowInfo Info { get; private set; }

        public bool IsBrowse { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
