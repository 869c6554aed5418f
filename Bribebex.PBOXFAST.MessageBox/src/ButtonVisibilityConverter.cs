/*
 * Shows or hides a message box button by checking whether the name of the current MessageBoxButton
 * value contains the button name passed as the converter parameter. The conversion works one way
 * only.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.MessageBox
{
    public class ButtonVisibilityConverter : InstanceMarkupExtension<ButtonVisibilityConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string originalvalue = ((Bribebex.WPF.Core.MessageBoxButton)value).ToString();
            string currentvalue = parameter.ToString();


            // This is a substring match, so OKCancel with parameter "Cancel" gives Visible, and
            // YesNo with "Cancel" gives Collapsed.
            return originalvalue.Contains(currentvalue) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
