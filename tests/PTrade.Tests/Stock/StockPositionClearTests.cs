using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's position query clears the checked positions (QueryStockPositionViewModel.ClearPosition).
    // The screen is a WPF plug-in, which does not load under Mono; what its clear runs without WPF
    // is this: the lot step and the per-order maximum of the position's stock type from the trade
    // parameters (the maximum under the clear's order property, which no restricted row names), the
    // chosen bid from the position's snapshot, and one sell batch through SecuUser.BatchEntrust,
    // whose count of accepted orders the screen shows.
    public class StockPositionClearTests
    {
        [Fact]
        public void AClearSellsAtTheBidUnderTheUnrestrictedMaximumInOneCountedBatch()
        {
            var global = PTradeCore.CoreGlobal.Global;
            var plain = Row("amount_step", "100", "amount_max", "1000000");
            var restricted = Row("amount_max", "300");
            restricted.SetAttribute("ENTRUST_PROP", "0");
            global.SystemConfig["TradeParams"].Items.Add(restricted);
            global.SystemConfig["TradeParams"].Items.Add(plain);
            try
            {
                var reply = TradeDataTests.Run(() =>
                {
                    // The stand-in's account 10001, which holds 600000.
                    var user = new SecuUser { FundAccount = "10001", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                    var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
                    ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
                    {
                        ProdCode = "600000", MarketCode = market, LastPrice = 10.5m,
                        BidInfos = { new BidOfferInfo { No = 0, Price = 10.48m, Amount = 100 } },
                    });

                    // The screen floors its share of the position to this step (50% of 1050 gives 500).
                    Assert.Equal(100, TradeHelper.GetAmountStep("0", "1", user.NodeType));
                    Assert.Equal(1000000, TradeHelper.GetAmountMax("0", "1", "{Msg:SellGoSell}", user.NodeType));
                    var price = QuoteHelper.GetHandicapPrice(QuaberixContext.QuoteAdapter.GetSnapshot("600000", market), Handicap.BidPrice1);
                    Assert.Equal(10.48, price, 6);

                    var order = new EntrustRequest(user) { ExchangeType = "1", StockAccount = "A000010001", StockCode = "600000", EntrustBs = EntrustBs.Sell, EntrustPrice = price, EntrustAmount = 500, EntrustProp = "{Msg:SellGoSell}" };
                    return TradeDataTests.Answer(user.BatchEntrust(new List<EntrustRequest> { order }));
                });

                Assert.False(reply.HasError, reply.ErrorInfo);
                Assert.Equal(1, reply.Response.SuccessNum);
                Assert.False(string.IsNullOrEmpty(Assert.Single(reply.Response.Responses).EntrustNo));
            }
            finally
            {
                global.SystemConfig["TradeParams"].Items.Remove(restricted);
                global.SystemConfig["TradeParams"].Items.Remove(plain);
            }
        }

        private static ConfigItem Row(params string[] values)
        {
            var item = new ConfigItem { Key = "SHA" };
            item.SetAttribute("STOCK_TYPE", "0");
            item.SetAttribute("EXCHANGE_TYPE", "1");
            for (int i = 0; i < values.Length; i += 2) item.SetAttribute(values[i], values[i + 1]);
            return item;
        }
    }
}
