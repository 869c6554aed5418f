using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.OTCFund.Converters
{
    /// <summary>
    /// OTC产品代码转换器
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    [ExcludeFromCodeCoverage]
    public class OTCProdtaNoConverter : InstanceMarkupExtension<OTCProdtaNoConverter>, IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Matches on the string form of the value, so numeric and string registrar codes
                // compare alike. Each call scans the whole list.
                var arg = OTCFundService.Instance.ProdArgInfos.FirstOrDefault(i => i.ProdtaNo == value.ToString());

                // When no product matches, the raw code is shown unchanged.
                if (arg != null)
                    return arg.TaName;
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter; binding it TwoWay throws when the target changes.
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
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself so the converter can be used directly as a markup extension in XAML.
            return this;
        }
        #endregion
    }
}
