using System.Collections.Generic;
using System.Linq;

namespace CalUI
{
    public partial class MainMenuControlVM
    {
        /// <summary>
        /// The reports the user can load (see CalAppContext.AvailableReports), then an entry
        /// that browses for a file.
        /// </summary>
        public List<WorkflowMenuItemInfo> ReportMenuItems
        {
            get
            {
                var items = context.AvailableReports.Reports.Select(info => new WorkflowMenuItemInfo(info)).ToList();
                items.Add(WorkflowMenuItemInfo.Browse());
                return items;
            }
        }
    }
}
