/*
 * Picks a container style for context-menu entries. Menu items get MenuItemStyle and separators
 * get SeparatorStyle, both set from XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Themes
{
	public class MenuItemContainerStyleSelector : StyleSelector
	{
		private Style menuItemStyle;

		private Style separatorStyle;

		public Style MenuItemStyle
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return menuItemStyle;
			}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
			{
				menuItemStyle = value;
			}
		}

		public Style SeparatorStyle
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return separatorStyle;
			}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
			{
				separatorStyle = value;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Style SelectStyle(object item, DependencyObject container)
		{
			// Checked before Separator. Either property may be null if it was never set, and then
			// no style is applied.
			if (container is MenuItem)
			{
				return MenuItemStyle;
			}
			if (container is Separator)
			{
				return SeparatorStyle;
			}
			// Any container other than MenuItem or Separator is rejected with an exception instead
			// of falling back to a default style.
			throw new NotSupportedException(ResourceStrings.TUXoQ2cA2(0));
		}
	}
}
