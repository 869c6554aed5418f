/*
 * Picks the text, sizes and visibility for order entry controls from the order type, with the
 * converter parameter naming the control setting. Null and "1" share one outcome and every other
 * value gets the other. Parameters not listed fall through to a visibility result, and conversion
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 委托类型关联文本
    /// </summary>
    public class EntrustTypeToTextConverter : InstanceMarkupExtension<EntrustTypeToTextConverter>, IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is required, since a null parameter throws on ToString. Names are
            // matched exactly and case-sensitively.
            if (parameter.ToString() == "MyRadioButton_Content")
            {
                if (value == null)
                {
                    return "有限价";
                }
                else
                {
                    // Matching uses the value's string form, so a boxed 1 behaves the same as "1".
                    if (value.ToString() == "1")

                    {
                        return "有限价";
                    }
                    else
                    {
                        // Any type other than "1", including "0" or "2", is labelled "市价".
                        return "市价";
                    }
                }

            }
            else if (parameter.ToString() == "Authority_Width")
            {
                if (value == null)
                {
                    return 105;
                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return 105;
                    }
                    else
                    {
                        // Widths are returned as boxed ints: 105 for null or "1", and 90
                        // otherwise.
                        return 90;
                    }
                }
            }
            else if (parameter.ToString() == "MinimumValue")
            { 
                if (value == null)
                {
                    return 1;
                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return 1;
                    }
                    else
                    {
                        // The two results differ in type, because 1 is a boxed int and 0.01 is a
                        // boxed double.
                        return 0.01;
                    }
                }
            }
            else if (parameter.ToString() == "MyNumericUpDown_Height")
            {
                if (value == null)
                {
                    return 0.0;
                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return 0.0;
                    }
                    else
                    {
                        // This gives the same 0.0 and 0.1 doubles as the DevExpress_Height setting
                        // of the interval converter.
                        return 0.1;
                    }
                }
            }
            else
            {
                // Every unlisted parameter lands here. Unlike the label, this branch hides the
                // control for null or "1" and shows it for all other types.
                if (value == null)
                {
                    return System.Windows.Visibility.Collapsed;

                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        return System.Windows.Visibility.Visible;
                    }
                }
            }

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
