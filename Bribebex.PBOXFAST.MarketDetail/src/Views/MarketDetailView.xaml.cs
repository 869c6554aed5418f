/*
 * Code-behind for a market detail control that swallows right-button presses on item buttons.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using System.Windows.Controls;
	using System.Windows.Input;

	public partial class MarketDetailView : UserControl
	{
		public MarketDetailView()
		{
			this.InitializeComponent();
		}

		private void OnItemButtonMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the event handled stops it from routing further.
			e.Handled = true;
		}
	}
}
