using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.OTCFund.Converters {
    /// <summary>
    /// 字典转换器
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    [ExcludeFromCodeCoverage]
    public class OTCFundDictionaryConverter : InstanceMarkupExtension<OTCFundDictionaryConverter>, IValueConverter {
        #region IValueConverter Members

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Null passes through unchanged.
            if (value != null) {
                var key = value.ToString();
                // The dictionary name comes from ConverterParameter; if none is given this throws.
                var dict = parameter.ToString();

                // Looks up the dictionary, then checks the key before indexing, so unknown codes
                // show the raw value.
                if (Models.OTCFundDictionary.Instance[dict].HasItem(key)) {
                    return Models.OTCFundDictionary.Instance[dict][key].Name;
                }
            }
            return value;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // One-way only; the label cannot be mapped back to its code.
            throw new NotImplementedException();
        }

        #endregion

        #region IMarkupExtension members

        /// <summary>
        /// 通过继承<see cref="MarkupExtension"/>标记扩展来实现自定义标记扩展。
        /// </summary>
        /// <param name="serviceProvider">XAML标记扩展开始的信息。</param>
        /// <returns>
        /// 标记扩展的对象值。
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Returns itself so the converter can be used directly in XAML.
            return this;
        }

        #endregion
    }
}
