/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views;

public partial class QueryUstOptionCoveredEntrustView : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public QueryUstOptionCoveredEntrustView()
	{
		InitializeComponent();
	}
}
