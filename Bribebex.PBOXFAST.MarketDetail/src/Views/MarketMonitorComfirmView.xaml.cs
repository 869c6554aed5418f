/*
 * Code-behind for a CWindow dialog; the constructor only loads its markup.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using Bribebex.WPF.Controls;

	public partial class MarketMonitorComfirmView : CWindow
	{
		public MarketMonitorComfirmView()
		{
			this.InitializeComponent();
		}
	}
}
