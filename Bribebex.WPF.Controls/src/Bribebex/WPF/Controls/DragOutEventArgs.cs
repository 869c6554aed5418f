/*
 * Routed event arguments that carry an arbitrary Data payload with a drag-out event.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Bribebex.WPF.Controls;

public class DragOutEventArgs : RoutedEventArgs
{
	public object Data { get; set; }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public DragOutEventArgs()
	{
	}
}
