using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.PTrade.Core;
using PTrade.Tests.PTradeCore;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Strategy
{
    // A price or book-amount rule compares the chosen level of the snapshot with its threshold
    // by the chosen operator; when a monitor item fires, its order takes the chosen price level
    // and a fixed size or a fixed balance divided by that price.
    public class AdvancedStrategyTests
    {
        private const NodeType Node = default(NodeType);

        static AdvancedStrategyTests()
        {
            var item = new ConfigItem { Key = "ADV" };
            item.SetAttribute("STOCK_TYPE", "ADV");
            item.SetAttribute("EXCHANGE_TYPE", "9");
            item.SetAttribute("trade_time", "00:00-24:00");
            item.SetAttribute("price_step", "0.01");
            item.SetAttribute("UNIT_STEP", "1");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);
        }

        // Five levels a side: bid n is 10 - n, offer n is 10 + n (amounts 100 n and 1000 n),
        // limits 20 and 1; one level can be overridden.
        private static QuoteSnapshot Book(int? bid = null, int? offer = null, decimal price = 0m, long amount = 0)
        {
            var snapshot = new QuoteSnapshot { MarketCode = "SH", ProdCode = "600000", LastPrice = 10m, UpPrice = 20m, DownPrice = 1m };
            for (int n = 1; n <= 5; n++)
            {
                snapshot.BidInfos.Add(n == bid ? new BidOfferInfo { Price = price, Amount = amount } : new BidOfferInfo { Price = 10 - n, Amount = 100 * n });
                snapshot.OfferInfos.Add(n == offer ? new BidOfferInfo { Price = price, Amount = amount } : new BidOfferInfo { Price = 10 + n, Amount = 1000 * n });
            }
            return snapshot;
        }

        // Below, at and above the threshold, per operator.
        private static readonly (TriggerOperator Op, bool[] Fires)[] Operators =
        {
            (TriggerOperator.Great, new[] { false, false, true }),
            (TriggerOperator.GreatEqual, new[] { false, true, true }),
            (TriggerOperator.Less, new[] { true, false, false }),
            (TriggerOperator.LessEqual, new[] { true, true, false }),
            (TriggerOperator.Equal, new[] { false, true, false }),
        };

        [Fact]
        public void APriceRuleComparesTheChosenLevelByItsOperator()
        {
            foreach (var (op, fires) in Operators)
            {
                var strategy = CoreGlobal.Run(() => new PriceAdvancedStrategy
                {
                    StockType = "ADV", ExchangeType = "9", TriggerHandicap = TriggerHandicap.BidPrice2, TriggerOperator = op, TriggerPrice = 10.5
                });
                var got = new[] { 10.49m, 10.5m, 10.51m }.Select(p => CoreGlobal.Run(() => strategy.Verify(Book(bid: 2, price: p), Node)));
                Assert.Equal(fires, got.ToArray());
            }
        }

        [Fact]
        public void AnAmountRuleComparesTheChosenLevelInTenThousandLots()
        {
            foreach (var (op, fires) in Operators)
            {
                var strategy = CoreGlobal.Run(() => new AmountAdvancedStrategy
                {
                    StockType = "ADV", ExchangeType = "9", AmountHandicap = AmountHandicap.SellThreeAmount, TriggerOperator = op, TriggerAmount = 0.25
                });
                var got = new[] { 2499L, 2500L, 2501L }.Select(a => CoreGlobal.Run(() => strategy.Verify(Book(offer: 3, price: 13m, amount: a), Node)));
                Assert.Equal(fires, got.ToArray());
            }
        }

        [Fact]
        public void AFiredItemsOrderTakesTheChosenPriceAndSize()
        {
            var item = new MonitorItem
            {
                StockType = "ADV",
                Strategy = CoreGlobal.Run(() => new PriceAdvancedStrategy { StockType = "ADV", ExchangeType = "9" }),
                Snapshot = Book(),
                TriggerAction = new TriggerAction { MonitorType = new MonitorType { EntrustBS = '1' }, EntrustPrice = 8.8, EntrustAmount = 300, EntrustBalance = 25550 },
            };
            var levels = new[]
            {
                (EntrustPriceType.FixedPrice, 8.8),
                (EntrustPriceType.BidPrice1, 9.0), (EntrustPriceType.BidPrice2, 8.0), (EntrustPriceType.BidPrice3, 7.0), (EntrustPriceType.BidPrice4, 6.0), (EntrustPriceType.BidPrice5, 5.0),
                (EntrustPriceType.AskPrice1, 11.0), (EntrustPriceType.AskPrice2, 12.0), (EntrustPriceType.AskPrice3, 13.0), (EntrustPriceType.AskPrice4, 14.0), (EntrustPriceType.AskPrice5, 15.0),
                (EntrustPriceType.UpPrice, 20.0), (EntrustPriceType.DownPrice, 1.0),
            };
            foreach (var (type, price) in levels)
            {
                item.TriggerAction.EntrustPriceType = type;
                Assert.Equal(price, CoreGlobal.Run(() => item.GetEntrustPrice()));
            }

            item.TriggerAction.EntrustAmountType = EntrustAmountType.FixedAmount;
            Assert.Equal(300, CoreGlobal.Run(() => item.GetEntrustAmount()));

            // 25550 at the fifth offer (15) buys 1703, floored to whole hundreds.
            item.TriggerAction.EntrustPriceType = EntrustPriceType.AskPrice5;
            item.TriggerAction.EntrustAmountType = EntrustAmountType.FixedBalance;
            Assert.Equal(1700, CoreGlobal.Run(() => item.GetEntrustAmount()));

            // No quote at all gives price 0, and then no size rather than a division by zero.
            item.Snapshot = new QuoteSnapshot { MarketCode = "SH", ProdCode = "600000" };
            Assert.Equal(0, CoreGlobal.Run(() => item.GetEntrustAmount()));
        }
    }
}
