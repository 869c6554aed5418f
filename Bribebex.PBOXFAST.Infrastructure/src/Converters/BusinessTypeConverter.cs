/*
 * Turns an order direction code into its Chinese label for display, but only when the converter
 * parameter is "entrustDirection"; any other parameter gives an empty string. Codes are compared
 * as strings, so a bound number or char is matched through its ToString form. Conversion back is
 * not supported.
 */
using Bribebex.WPF.Core.MarkupExtensions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 委托类别转换器
    /// </summary>
    public class BusinessTypeConverter : InstanceMarkupExtension<BusinessTypeConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is required, and a null one throws here before the value is examined.
            string para = parameter.ToString();
            if (para == "entrustDirection")
            {
                // The value must be non-null, because its string form is what the lookup below
                // matches.
                return EntrustDirectionToName(value.ToString());
            }
            return "";
        }

        /// <summary>
        /// 委托类型转换中文
        /// </summary>
        /// <param name="entrustDirection"></param>
        /// <returns></returns>
        private string EntrustDirectionToName(string entrustDirection)
        {
            // The single-character codes 0 to 4, C and D are matched exactly first, so "C" gives
            // "平多" even though the later tests use Contains.
            if (entrustDirection == "0")
            {
                return "买入";
            } 
            else if (entrustDirection == "1")
            {
                return "卖出";
            }
            else if (entrustDirection == "2")
            { 
                return "对买";
            }
            else if (entrustDirection == "3")
            {
                return "对卖";
            }
            else if (entrustDirection=="4")
            {
                return "强平";
            }
            else if (entrustDirection == "C")
            {
                return "平多";
            }
            else if (entrustDirection == "D")
            {
                return "平空";
            }
            else if (entrustDirection.Contains("B"))
            { 
                // From here on the tests are substring checks taken in order, so the first letter
                // found wins: "BE" gives "门锁2" and "XE" gives "加1".
                return "门锁2";
            }
            else if (entrustDirection.Contains("E"))
            {
                return "加1";
            }
            else if (entrustDirection.Contains("F"))
            {
                return "减1";
            }
            else if (entrustDirection.Contains("L"))
            {
                return "扩1多";
            }
            else if (entrustDirection.Contains("M"))
            {
                return "扩1空";
            }
            // Any code that matches none of the tests, including an empty string, shows as empty
            // text.
            return "";
        }
        /// <summary>
        /// 逆转换
        /// </summary>
        /// <param name="value">绑定值</param>
        /// <param name="targetType">绑定成员类型</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
