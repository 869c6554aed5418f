/*
 * Code-behind for a CWindow management window; the constructor only loads its markup.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using Bribebex.WPF.Controls;

	public partial class MarketWarnManageView : CWindow
	{
		public MarketWarnManageView()
		{
			this.InitializeComponent();
		}
	}
}
