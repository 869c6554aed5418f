using System;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Display converter used straight from XAML. It is one-way and shows only the part of an order
    /// number before the first '&amp;'.
    /// </summary>
    public class EntrustNoConverter : InstanceMarkupExtension<EntrustNoConverter>, System.Windows.Data.IValueConverter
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
            if (value != null)
            {
                // Split keeps everything before the first '&', so "123&45" shows "123". Text
                // without '&' is shown whole.
                return value.ToString().Split('&')[0];
            }
            else
            {
                // A null binding value shows as an empty string.
                return "";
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
            // Returning itself lets the extension act as the converter instance in a Binding.
            return this;
        }
        #endregion
    }
}
