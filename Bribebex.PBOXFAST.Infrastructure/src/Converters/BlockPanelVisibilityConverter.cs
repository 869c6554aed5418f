/*
 * Shows a panel only when the bound value equals the converter parameter as a string, so several
 * panels bound to one selection value can each respond to their own key. Conversion back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class BlockPanelVisibilityConverter : InstanceMarkupExtension<BlockPanelVisibilityConverter>, IValueConverter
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
            // If either side is null there is no match, so the panel stays collapsed. Both must be
            // strings, because the casts below throw for any other type.
            if (value != null && parameter != null)
            {
                // String == compares ordinally and case-sensitively, so "A" against "a" gives
                // Collapsed.
                return (string)value == (string)parameter ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
