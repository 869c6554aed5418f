/*
 * Chooses layout numbers for an order panel from the order type, with the converter parameter
 * naming which setting is wanted. For each recognised parameter, a null value or the string "1"
 * gives the first figure and anything else gives the second. An unrecognised parameter passes the
 * value through unchanged, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class EntrustTypeToIntervalConverter : InstanceMarkupExtension<EntrustTypeToIntervalConverter>, IValueConverter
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
            // The parameter is required and compared exactly; a null parameter throws on ToString.
            if (parameter.ToString() == "StackPanel_Height")
            {

                // Null is treated the same as type "1".
                if (value == null)
                {
                    return 1;
                }
                else
                {
                    // The value is compared by its string form, so a boxed int 1 and the string
                    // "1" both match.
                    if (value.ToString() == "1")

                    {
                        return 1;
                    }
                    else
                    {
                        // These results are boxed ints, while the DevExpress_Height branch returns
                        // doubles, so each binding gets the type its branch yields.
                        return 100;
                    }
                }

            }
            else if (parameter.ToString() == "DevExpress_Height")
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
                        // Example: any type other than "1", such as "2", gives 0.1 here and 100
                        // for StackPanel_Height.
                        return 0.1;
                    }
                }
            }
            else if (parameter.ToString() == "Lever_MaximumValue")
            {
                if (value == null)
                {
                    return 100;
                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return 100;
                    }
                    else
                    {
                        // For types other than "1", the lever maximum rises from 100 to 800.
                        return 800;
                    }
                }
            }
            else if (parameter.ToString() == "OperationPanel_Height")
            {
                if (value == null)
                {
                    return 110;
                }
                else
                {
                    if (value.ToString() == "1")

                    {
                        return 110;
                    }
                    else
                    {
                        return 205;
                    }
                }
            }
            else
            {
                // Unknown parameters return the input untouched rather than a default figure.
                return value;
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
