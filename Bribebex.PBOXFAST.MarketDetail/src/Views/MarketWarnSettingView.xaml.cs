/*
 * Code-behind for a CWindow settings window; the constructor only loads its markup.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using Bribebex.WPF.Controls;

	public partial class MarketWarnSettingView : CWindow
	{
		public MarketWarnSettingView()
		{
			this.InitializeComponent();
		}
	}
}
