/*
 * Multi-binding converter that reports a menu entry as checked when the runtime type name of the
 * second bound value ends with the attribute that the first value's ConfigItem holds under
 * ResourcePaths.Fl7Ceq4iy(394), the same attribute PluginConfigViewModel stores as Contract.
 */
using System;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PTrade.Menu.Instrument.Converters
{
	public class MenuCheckedConverter : InstanceMarkupExtension<MenuCheckedConverter>, IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values[0] == null || values[1] == null)
			{
				return false;
			}
			ConfigItem configItem = values[0] as ConfigItem;
			if (values[1].GetType().Name.EndsWith(configItem.GetAttribute(ResourcePaths.Fl7Ceq4iy(394))))
			{
				return true;
			}
			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
