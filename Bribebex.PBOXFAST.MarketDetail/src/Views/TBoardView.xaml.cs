/*
 * Once the board content has initialized, sets the default quote board's market menu key through
 * the dispatcher.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using QUABERIX.Component.Quote;

	public partial class TBoardView : UserControl
	{
		public TBoardView()
		{
			this.InitializeComponent();
		}

		private void OnBoardContentInitialized(object sender, RoutedEventArgs e)
		{
			// Queued rather than run inline, so it runs after the current initialization work.
			base.Dispatcher.BeginInvoke(new Action(this.ApplyMarketMenuItem), new object[0]);
		}

		private void ApplyMarketMenuItem()
		{
			List<string> list = new List<string>
			{
				IbQ0ouL4CZprAUWA5K.BWNe9yjpV4mZ8nh2C9.swu6KjibSf(266),
				IbQ0ouL4CZprAUWA5K.BWNe9yjpV4mZ8nh2C9.swu6KjibSf(326)
			};
			// Two looked-up market codes are joined with a looked-up separator into one code.
			this.QuoteSimpleBoardDefault.MarketMenuItemKey = new MarketMenuItemKey
			{
				Type = MenuType.NeeqVarietyObject,
				MenuItemMarketCode = string.Join(IbQ0ouL4CZprAUWA5K.BWNe9yjpV4mZ8nh2C9.swu6KjibSf(2214), list)
			};
		}
	}
}
