/*
 * Extension helpers that select or expand a data item in a WPF TreeView by finding the
 * TreeViewItem container generated for it. Selection searches nested levels depth-first; expansion
 * looks only at top-level items.
 */
using System.Windows.Controls;
using CalBinding;

namespace CalUI
{
    public static class TreeViewHelper
    {
        public static bool SetSelectedItem(this TreeView treeView, object item)
        {
            return SetSelected(treeView, item);
        }

        /// <summary>
        /// Only containers that already exist are searched. ContainerFromItem returns null for
        /// items without a container, such as children of a collapsed node, and a null parent ends
        /// that branch with false.
        /// </summary>
        private static bool SetSelected(ItemsControl parent, object child)
        {
            if (parent == null ||
                 child == null) return false;

            var childNode =
                parent.ItemContainerGenerator.ContainerFromItem(child) as
                     TreeViewItem;

            if (childNode != null)
            {
                childNode.Focus();
                // The assignment yields true, so a found item is focused and reported as selected.
                return childNode.IsSelected = true;
            }

            if (parent.Items.Count > 0)
            {
                foreach (var child2 in parent.Items)
                {
                    bool isResults = SetSelected(parent.ItemContainerGenerator.ContainerFromItem(child2) as ItemsControl, child);
                    if (isResults == true)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only top-level items are found; a nested item is left collapsed, with no error.
        /// </summary>
        public static void ExpandItem(this TreeView treeView, object child)
        {
            if (treeView == null ||
                 child == null)
                return;
            
            var childNode =
                treeView.ItemContainerGenerator.ContainerFromItem(child) as
                     TreeViewItem;

            if (childNode != null)
            {
                childNode.IsExpanded = true;
            }
        }

    }
}
