/*
 * Returns the value of a static property, named by IconName, on FontType, or null when FontType is
 * unset or has no public property of that name.
 */
using System;
using System.Reflection;
using System.Windows.Markup;

namespace Bribebex.WPF.Core.MarkupExtensions
{
    /// <summary>
    /// 获取资源Font
    /// </summary>
    public class FontExtension : MarkupExtension
    {
        /// <summary>
        /// 对应资源文件引用类型
        /// </summary>
        public Type FontType { get; set; }
        /// <summary>
        /// 对应资源文件的属性
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// 入口
        /// </summary>
        /// <param name="serviceProvider">服务提供者</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (FontType == null)
            {
                return null;
            }
            PropertyInfo info = FontType.GetProperty(IconName);
            if (info == null)
            {
                return null;
            }
            // A null target and an empty index list read the property as static and non-indexed.
            return info.GetValue(null, new object[0]);
        }
    }
}
