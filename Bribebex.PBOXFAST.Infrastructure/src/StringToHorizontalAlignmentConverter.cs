/*
 * Binding converter that turns an alignment string into a HorizontalAlignment by comparing the
 * bound value's text with the OrderDirectionConst LEFT, CENTER and RIGHT constants. Only the
 * forward direction is implemented.
 */
using System;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class StringToHorizontalAlignmentConverter : InstanceMarkupExtension<StringToHorizontalAlignmentConverter>, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// 提供值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The comparison is exact, case-sensitive string equality. A null value, or text that
            // matches none of the three constants, falls through to Stretch.
            string alignmentStr = value != null ? value.ToString() : null;
            if (alignmentStr == OrderDirectionConst.LEFT)
            {
                return System.Windows.HorizontalAlignment.Left;
            }
            else if (alignmentStr == OrderDirectionConst.CENTER)
            {
                return System.Windows.HorizontalAlignment.Center;
            }
            else if (alignmentStr == OrderDirectionConst.RIGHT)
            {
                return System.Windows.HorizontalAlignment.Right;
            }
            else
            {
                return System.Windows.HorizontalAlignment.Stretch;
            }
        }
        /// <summary>
        /// 转回值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that tries to write a value back through this converter throws here, so
            // it suits one-way bindings only.
            throw new NotSupportedException();
        }
        #region "MarkupExtension成员"
        /// <summary>
        /// 设置Binding属性的MarkupExtension时，相当调用此方法
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance itself lets the converter be written inline as a markup
            // extension in a binding's Converter, without declaring it as a resource first.
            return this;
        }
        #endregion
    }
}
