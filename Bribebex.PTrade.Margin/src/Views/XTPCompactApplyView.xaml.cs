/*
 * Code-behind for a CWindow-based window that only loads its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Margin.Views
{
	public partial class XTPCompactApplyView : CWindow
	{
		public XTPCompactApplyView() => InitializeComponent();
	}
}
