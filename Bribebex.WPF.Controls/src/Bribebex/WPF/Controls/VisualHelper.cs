/*
 * Provides extension methods that search the WPF visual tree, either upward for an ancestor of a
 * given type or downward for a named or typed descendant, plus a lookup of open application
 * windows by type.
 */
using System.Windows;
using System.Windows.Media;


namespace Bribebex.WPF.Controls
{
    public static class VisualHelper
    {
        /// <summary>
        /// 递归查找visual的父级元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            if (child != null)
            {
                // The starting element itself is never tested; the search begins with its visual
                // parent.
                DependencyObject parentObject = VisualTreeHelper.GetParent(child);
                // Reaching the root without a match gives null.
                if (parentObject == null) return null;

                //check if the parent matches the type we're looking for
                if (parentObject is T parent)
                {
                    return parent;
                }
                else
                {
                    //use recursion to proceed with next level
                    return FindVisualParent<T>(parentObject);
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search in child order. The name is checked before descending into a child,
        /// and a name match is returned through an "as" cast to T.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent, string name) where T : DependencyObject
        {
            if (parent != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    // name和parent都相等，直接返回
                    if ((string)child.GetValue(FrameworkElement.NameProperty) == name) return child as T;

                    // 递归本child的孩子
                    T childChild = child.FindVisualChild<T>(name);

                    // The first match found in an earlier subtree wins over later siblings.
                    if (childChild != null) return childChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search returning the first descendant of type T. Each child is tested itself
        /// before its own subtree is searched.
        /// </summary>
        public static T FindVisualChild<T>(this Visual parent) where T : Visual
        {
            if (parent != null)
            {
                T child = default(T);

                int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < numVisuals; i++)
                {
                    var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                    child = v as T;

                    if (child == null) child = v.FindVisualChild<T>();
                    // Stops scanning siblings as soon as a subtree produced a match.
                    if (child != null) break;
                }
                return child;
            }
            return null;
        }

        /// <summary>
        /// Returns the first window of type T in Application.Current.Windows order, or null if none
        /// is open. It needs a running Application.
        /// </summary>
        public static T FindWindow<T>() where T : Window
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item is T) return (T)item;
            }

            return null;
        }
    }
}
