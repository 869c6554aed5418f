/*
 * A button that by default cannot take keyboard focus and takes its default style from a style
 * keyed to its own type instead of the base button's.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.WPF.Controls;

public class CKey : Button
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	static CKey()
	{
		UIElement.FocusableProperty.OverrideMetadata(typeof(CKey), new FrameworkPropertyMetadata(false));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CKey), new FrameworkPropertyMetadata(typeof(CKey)));
	}
}
