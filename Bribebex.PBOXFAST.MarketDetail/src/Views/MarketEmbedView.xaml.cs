/*
 * Code-behind for an embeddable market control; the constructor only loads its markup.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using System.Windows.Controls;

	public partial class MarketEmbedView : UserControl
	{
		public MarketEmbedView()
		{
			this.InitializeComponent();
		}
	}
}
