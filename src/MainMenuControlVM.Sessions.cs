using System.Collections.Generic;

namespace CalUI
{
    public partial class WorkflowMenuItemInfo
    {
        /// <summary>
        /// The entries of a group; null for a single entry.
        /// </summary>
        public List<WorkflowMenuItemInfo> WorkflowMenuItems { get; private set; }

        /// <summary>
        /// The entry only divides the menu.
        /// </summary>
        public bool IsSeparator { get; private set; }
    }
}
