/*
 * Builds a bitmap from the Widget image folder of the resources assembly, using the bound value as
 * the file's base name and the parameter to choose the extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class StringToImageSourceConverter : InstanceMarkupExtension<StringToImageSourceConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parameter "快捷菜单" selects a .bmp file and any other parameter selects .png, so value
            // "Trade" loads Trade.png; the parameter must be non-null.
            if (parameter.ToString() == "快捷菜单")
            {
                // The format joins the base path, which already ends in '/', directly to the file name.
                return new BitmapImage(new Uri(string.Format("{0}{1}{2}", "pack://application:,,,/MELLATIX.Resources;component/Image/Widget/", value.ToString(), ".bmp"), UriKind.RelativeOrAbsolute));
            }
            else
            {
                // Each call creates a new BitmapImage; the pack URI is absolute, so
                // RelativeOrAbsolute resolves it as absolute.
                return new BitmapImage(new Uri(string.Format("{0}{1}{2}", "pack://application:,,,/MELLATIX.Resources;component/Image/Widget/", value.ToString(), ".png"), UriKind.RelativeOrAbsolute));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

    }
}
