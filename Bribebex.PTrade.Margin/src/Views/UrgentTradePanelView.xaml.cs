/*
 * Code-behind for a user control that just initializes its XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
	public partial class UrgentTradePanelView : UserControl
	{
		public UrgentTradePanelView() => InitializeComponent();
	}
}
