/*
 * A child menu item of CMenuItemSelector that is checkable by default. On click it tells its
 * owning selector which data item it shows, then runs the normal click handling.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls.Properties;

namespace Bribebex.WPF.Controls;

public class CRadioMenuItem : MenuItem
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	static CRadioMenuItem()
	{
		MenuItem.IsCheckableProperty.OverrideMetadata(typeof(CRadioMenuItem), new FrameworkPropertyMetadata(true));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnClick()
	{
		if (GetOwnerSelector() != null)
		{
			// Maps this container back to the data item it displays.
			object item = GetOwnerSelector().ItemContainerGenerator.ItemFromContainer(this);
			GetOwnerSelector().SelectItem(item);
		}
		base.OnClick();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal CMenuItemSelector GetOwnerSelector()
	{
		return ItemsControl.ItemsControlFromItemContainer(this) as CMenuItemSelector;
	}
}
