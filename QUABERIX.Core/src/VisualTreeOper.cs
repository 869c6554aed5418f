using System.Windows;
using System.Windows.Media;

namespace QUABERIX.Core
{
    /// <summary>
    /// 可视树查找。
    /// </summary>
    public static class VisualTreeOper
    {
        /// <summary>
        /// 深度优先找第一个类型为 T 的子元素；给了名称时还要求名称相同。
        /// </summary>
        public static T FindFirstVisualChild<T>(this DependencyObject parent, string name = null) where T : DependencyObject
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null && (name == null || (child is FrameworkElement && ((FrameworkElement)child).Name == name)))
                {
                    return typed;
                }
                var found = FindFirstVisualChild<T>(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
