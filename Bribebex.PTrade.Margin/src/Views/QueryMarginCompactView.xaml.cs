/*
 * Code-behind for a WPF user control with no added logic.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
	public partial class QueryMarginCompactView : UserControl
	{
		public QueryMarginCompactView()
		{
			InitializeComponent();
		}
	}
}
