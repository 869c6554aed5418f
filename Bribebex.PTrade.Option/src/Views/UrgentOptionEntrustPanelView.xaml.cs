/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views;

public partial class UrgentOptionEntrustPanelView : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public UrgentOptionEntrustPanelView()
	{
		InitializeComponent();
	}
}
