using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    /// <summary>
    /// 树状列表数据绑定转换器
    /// </summary> 
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    internal sealed class TreeViewIndentConverter : IValueConverter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TreeViewIndentConverter()
        {
            // The defaults give 20 at the root and add 25 per level, so depth 2 gives a left
            // margin of 70.
            Indent = 25;
            MarginLeft = 20;
        }

        /// <summary>
        /// 子节点缩进幅度
        /// </summary>	
        public double Indent { get; set; }

        /// <summary>
        /// 最左侧根节点缩进幅度
        /// </summary>
        public double MarginLeft { get; set; }

        /// <summary>
        /// 将指定的源值转换为绑定目标值
        /// </summary>
        /// <param name="value">绑定源属性提供的源值</param>
        /// <param name="targetType">绑定目标属性的类型</param>
        /// <param name="parameter">要使用的转换器参数</param>
        /// <param name="culture">要用在转换器中的区域性</param>
        /// <returns>转换后的值。 如果该方法返回 null，则使用有效的 null 值</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a TreeViewItem gets no margin.
            TreeViewItem item = value as TreeViewItem;
            if (item == null)
            {
                return new Thickness(0);
            }
            int depth = TreeViewItemHelper.GetDepth(item);
            // The right margin is always 10; top and bottom are 0.
            return new Thickness(MarginLeft + (Indent * depth), 0, 10, 0);
        }

        /// <summary>
        /// 将绑定目标值转换为源绑定对象
        /// </summary>
        /// <param name="value">绑定目标属性的类型值</param>
        /// <param name="targetType">要转换为的类型</param>
        /// <param name="parameter">要使用的转换器参数</param>
        /// <param name="culture">要用在转换器中的区域性</param>
        /// <returns>转换后的值。 如果该方法返回 null，则使用有效的 null 值</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; returns null.
            return null;
        }
    }

    /// <summary>
    /// TreeViewItem辅助类
    /// </summary>
    internal static class TreeViewItemHelper
    {
        /// <summary>
        /// 获取当前节点深度
        /// </summary>
        /// <param name="item">当前选项</param>
        /// <returns>深度</returns>
        public static int GetDepth(TreeViewItem item)
        {
            // Counts the TreeViewItem ancestors, so a root item has depth 0.
            int depth = 0;
            while ((item = TreeHelper.GetAncestor<TreeViewItem>(item)) != null)
            {
                depth++;
            }
            return depth;
        }
    }

    /// <summary>
    /// 界面树状结构帮助类
    /// </summary>
    internal static class TreeHelper
    {

        /// <summary>
        /// 查找指定节点的指定类型父节点
        /// </summary>
        /// <typeparam name="T">指定的父节点类型</typeparam>
        /// <param name="source">指定的节点</param>
        /// <returns>父节点</returns>
        public static T GetAncestor<T>(DependencyObject source) where T : DependencyObject
        {
            // Starts from the parent, so the source itself never matches.
            if (source == null)
                return default(T);

            do
            {
                source = VisualTreeHelper.GetParent(source);
            }
            while (source != null && !(source is T));

            // Returns null when the visual tree has no ancestor of type T.
            return source as T;
        }
        /// <summary>
        /// 查找指定指定的父节点
        /// </summary>
        /// <typeparam name="T">指定的父节点类型</typeparam>
        /// <param name="obj">指定的节点</param>
        /// <returns>父节点</returns>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            // Unlike GetAncestor, the starting object itself can be returned.
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return default(T);
        }
    }
}
