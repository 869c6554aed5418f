using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The grab-trade screen (018 GrabTradeViewModel, a WPF plug-in) buys a caught stock at its
    // monitor's price and amount: the chosen book level moved by the offset in price steps and held
    // inside the limit prices, and the whole lots that the budget buys there. Its Entrust sends that
    // buy through the logged-in securities user's trade API and shows the counter's number, or the
    // counter's refusal when the budget buys less than the minimum order (amount 0).
    public class GrabTradeOrderTests
    {
        private static EntrustRequest Buy(SecuUser secu, GrabTradeMonitorInfo info) => new EntrustRequest(secu)
        {
            StockCode = info.StockCode, ExchangeType = info.ExchangeType, EntrustPrice = info.EntrustPrice,
            EntrustAmount = info.EntrustAmount, EntrustBs = EntrustBs.Buy
        };

        private static QuoteSnapshot Snapshot(decimal offer) => new QuoteSnapshot
        {
            ProdCode = "600000", MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), LastPrice = offer,
            UpPrice = 11m, DownPrice = 9m, PreClose = 10m, OfferInfos = { new BidOfferInfo { Price = offer, Amount = 10 } }
        };

        [Fact]
        public void ACaughtStockIsBoughtAtTheOffsetBookPriceInWholeLotsAndAnUnreachedBudgetIsRefused()
        {
            var secu = LoginTests.LogIn();
            TradeDataTests.Run(() =>
            {
                var monitor = new GrabTradeMonitorInfo(new GrabTradeParameter { EntrustBalance = 10000, EntrustHandicap = Handicap.Sell1, HandicapOffset = 2 }, Snapshot(10.5m));
                Assert.Equal("1", monitor.ExchangeType);
                Assert.Equal(10.52, monitor.EntrustPrice, 6);
                Assert.Equal(900, monitor.EntrustAmount);

                var bought = TradeDataTests.Answer(secu.Api.Entrust(Buy(secu, monitor)));
                Assert.False(bought.HasError, bought.ErrorInfo);
                Assert.False(string.IsNullOrEmpty(bought.Response.EntrustNo));

                // Two steps above an offer at the limit-up price stay at the limit.
                monitor.UpdateMarketInfo(Snapshot(11m));
                Assert.Equal(11.0, monitor.EntrustPrice, 6);

                monitor.SetCustomParameter(500, Handicap.Sell1, 0);
                Assert.Equal(0, monitor.EntrustAmount);
                var refused = TradeDataTests.Answer(secu.Api.Entrust(Buy(secu, monitor)));
                Assert.True(refused.HasError);
                return 0;
            });
        }

        // The lot size is the one set for the securities user's node type (NodeTradeParams), here 200.
        [Fact]
        public void TheMonitorsLotSizeIsTheOneOfTheUsersNodeType()
        {
            var global = PTradeCore.CoreGlobal.Global;
            var before = global.SecuUser;
            var node = global.SystemConfig["NodeTradeParams"];
            var row = new Bribebex.Core.ConfigItem { Key = "Lot" };
            row.SetAttribute("amount_step", "200");
            try
            {
                global.SecuUser = new SecuUser { FundAccount = TradeDataTests.EmptyAccount, NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                node.Value = NodeType.UF20.ToString();
                node.Items.Add(row);
                var monitor = TradeDataTests.Run(() => new GrabTradeMonitorInfo(new GrabTradeParameter { EntrustBalance = 10000, EntrustHandicap = Handicap.Sell1, HandicapOffset = 2 }, Snapshot(10.5m)));
                // 10000 / 10.52 buys 950 shares: 800 in lots of 200.
                Assert.Equal(800, monitor.EntrustAmount);
            }
            finally
            {
                global.SecuUser = before;
                global.SystemConfig.Modules.Remove(node);
            }
        }
    }
}
