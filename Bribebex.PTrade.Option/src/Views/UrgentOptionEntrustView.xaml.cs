/*
 * Code-behind for a WPF user control; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views;

public partial class UrgentOptionEntrustView : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public UrgentOptionEntrustView()
	{
		InitializeComponent();
	}
}
