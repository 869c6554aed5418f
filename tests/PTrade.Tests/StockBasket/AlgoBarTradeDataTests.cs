using Bribebex.PTrade.Stock.Basket.Models;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    // 019's basket auto-import tool (BasketAutoImportViewModel, a WPF tool plug-in) makes its algo trade
    // data as it opens (EnableAll → new AlgoBarTradeData(TradeMenuId)): it reads the shipped switch of the
    // counter's speed-summary query and subscribes the logged-in accounts to the algo pushes.
    public class AlgoBarTradeDataTests
    {
        [Fact]
        public void TheAutoImportToolsAlgoTradeDataStartsOnTheShippedSettings()
        {
            LoginTests.LogIn();
            TradeDataTests.Run(() =>
            {
                var data = new AlgoBarTradeData(0);
                data.Dispose();
                return data;
            });
        }
    }
}
