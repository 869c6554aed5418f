/*
 * Runs QuoteInitializer.Initialize before loading the control's markup, so quote setup comes
 * first.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using System.Windows.Controls;
	using Bribebex.PBOXFAST.Infrastructure.Quotes;

	public partial class OptionalStockView : UserControl
	{
		public OptionalStockView()
		{
			QuoteInitializer.Initialize();
			this.InitializeComponent();
		}
	}
}
