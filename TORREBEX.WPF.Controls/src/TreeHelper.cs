using System.Windows;
using System.Windows.Media;

namespace TORREBEX.WPF.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// The nearest ancestor of the given type in the visual tree (the logical tree where an
        /// element has no visual parent), or null.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null)
            {
                if (parent is T found)
                    return found;
                parent = GetParent(parent);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
                return null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(child);
                if (parent != null)
                    return parent;
            }
            if (child is FrameworkContentElement fce)
                return fce.Parent;
            return LogicalTreeHelper.GetParent(child);
        }
    }
}
