/*
 * Maps a bool to either a height or a visibility, chosen by the converter parameter. With "height"
 * it yields 60 or 100 as doubles, and with any other parameter it yields Collapsed or Visible.
 * Null counts as false in both modes, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
    /// 布尔型转换为收缩文本
    /// </summary>
    public class BoolenToWithdrawTextConverter : InstanceMarkupExtension<BoolenToWithdrawTextConverter>, IValueConverter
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
            // The parameter is required, since a null parameter throws on ToString. The match is
            // exact and case-sensitive, so "Height" falls through to the visibility branch.
            if(parameter.ToString()=="height")
            {
                // Null is treated like false, giving the collapsed height of 60.
                if (value == null)
                { 
                    
                    return 60d;
                }
                else
                {
                    // Any non-null value must be a boxed bool, otherwise the cast throws.
                    if((bool)value==false)
                    {
                        return 60d;
                    }
                    else
                    {
                        // True expands to 100; callers binding a Height get a double.
                        return 100d;
                    }
                }
            }
            else
            {
                // The same null-as-false rule as the height branch applies, so nothing is shown
                // until the value is true.
                if (value == null)
                { 
                    
                    return Visibility.Collapsed;
                }
                else
                {
                    if((bool)value==false)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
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

        /// <summary>
        /// Returns this instance as the markup value.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
