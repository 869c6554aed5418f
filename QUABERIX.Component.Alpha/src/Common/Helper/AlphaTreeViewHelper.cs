using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Finds a data item in a TreeView, expands the nodes above it and selects it.
    /// </summary>
    public static class AlphaTreeViewHelper
    {
        /// <summary>Selects item where its container is already generated; false when none is found.</summary>
        public static bool SelectItem(ItemsControl parent, object item)
        {
            return Select(parent, item, false);
        }

        /// <summary>Like SelectItem, but expands each node on the way so that deeper containers are generated.</summary>
        public static bool ExpandAndSelectItemEx(ItemsControl parent, object item)
        {
            return Select(parent, item, true);
        }

        private static bool Select(ItemsControl parent, object item, bool expand)
        {
            if (parent == null || item == null)
                return false;
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem found)
            {
                found.IsSelected = true;
                found.BringIntoView();
                return true;
            }
            foreach (object child in parent.Items)
            {
                if (!(parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem node))
                    continue;
                bool wasExpanded = node.IsExpanded;
                if (expand && !wasExpanded)
                {
                    node.IsExpanded = true;
                    node.UpdateLayout();
                }
                if (Select(node, item, expand))
                {
                    node.IsExpanded = true;
                    return true;
                }
                if (expand && !wasExpanded)
                    node.IsExpanded = false;
            }
            return false;
        }
    }
}
