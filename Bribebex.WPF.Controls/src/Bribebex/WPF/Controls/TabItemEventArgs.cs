/*
 * Routed event arguments that carry one tab's Item. The second constructor also sets which routed
 * event the arguments belong to.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Bribebex.WPF.Controls;

public class TabItemEventArgs : RoutedEventArgs
{
	private object item;

	public object Item
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return item;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			item = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public TabItemEventArgs()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public TabItemEventArgs(RoutedEvent routedEvent)
		: base(routedEvent)
	{
	}
}
