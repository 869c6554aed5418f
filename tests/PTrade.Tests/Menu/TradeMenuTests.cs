using System;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Menu.Trade.ViewModels;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Menu
{
    // The trade menu page (014 TradeView, BASE MENU_TRADE) asks the container for its market and
    // trade panels; a panel that no part exports is logged and the page still opens, empty.
    public class TradeMenuTests
    {
        [Fact]
        public void APanelThatNoPartExportsLeavesThePageOpenAndEmpty()
        {
            var before = IoC.GetInstance;
            // As the bootstrapper's fallback: an unexported contract is created from its type.
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : Activator.CreateInstance(service);
            try
            {
                var page = new TradeViewModel();
                Assert.Null(page.MarketPlugin);
                Assert.Null(page.TradePlugin);
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
