using System;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 本地发送状态到按照按钮状态的转化器
    /// </summary>
    public class WatchStatusToContentConverter : InstanceMarkupExtension<WatchStatusToContentConverter>,IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // True shows "启动监视" and false shows "暂停监视". A null or non-Boolean value makes the cast
            // throw.
            string ret = "暂停监视";
            if ((bool)value)
            {
                ret = "启动监视";
            }
            return ret;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This converter only supports one-way binding from the watch status to the button
            // label.
            throw new NotSupportedException();
        }

        #endregion
        #region Overrides of MarkupExtension

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter directly as a markup extension, without
            // declaring it as a resource.
            return this;
        }

        #endregion
    }
}
