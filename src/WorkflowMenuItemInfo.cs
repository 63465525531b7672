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

        /// <summary>
        /// Each listing makes new entries: entries are equal when they load the same file, or
        /// are alike and named alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as WorkflowMenuItemInfo;
            return other != null && (Info == null ? other.Info == null && other.IsBrowse == IsBrowse && other.IsSeparator == IsSeparator && other.Name == Name
                : other.Info != null && other.Info.Path == Info.Path);
        }

        public override int GetHashCode()
        {
            return Info == null ? IsBrowse.GetHashCode() : Info.Path.GetHashCode();
        }
    }
}
