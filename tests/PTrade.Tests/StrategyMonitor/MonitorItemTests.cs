using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.PTrade.Core;
using PTrade.Tests.PTradeCore;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StrategyMonitor
{
    // A monitor item watches one code under one rule: the quote center hands it every snapshot,
    // and a running item fires once, when its rule holds on a continuous-trading quote of its code.
    public class MonitorItemTests
    {
        private static MonitorItem Item(MonitorStatus status)
        {
            var strategy = PTrade.Tests.Strategy.ChangePctStrategyTests.AllDay(s => { s.TriggerOperator = TriggerOperator.GreatEqual; s.ChangePct = 0.05; });
            return new MonitorItem { MarketCode = "SH", StockCode = "600000", Strategy = strategy, MonitorStatus = status };
        }

        private static QuoteSnapshot Snapshot(string code, decimal changePct, decimal bid1 = 9.99m, decimal offer1 = 10m)
        {
            var snapshot = new QuoteSnapshot { ProdCode = code, MarketCode = "SH", ChangePct = changePct, LastPrice = 10m, UpPrice = 11m, DownPrice = 9m };
            snapshot.BidInfos.Add(new BidOfferInfo { Price = bid1 });
            snapshot.OfferInfos.Add(new BidOfferInfo { Price = offer1 });
            return snapshot;
        }

        [Fact]
        public void ARunningItemFiresOnceWhenItsRuleHoldsOnItsCode()
        {
            var item = Item(MonitorStatus.Running);
            int fired = 0;
            item.Triggered = (s, e) => fired++;

            item.HandleSnapshot(Snapshot("600001", 6m));
            item.HandleSnapshot(Snapshot("600000", 4m));
            Assert.Equal(0, fired);

            item.HandleSnapshot(Snapshot("600000", 6m));
            item.HandleSnapshot(Snapshot("600000", 7m));
            Assert.Equal(1, fired);
            Assert.Equal(MonitorStatus.Completed, item.MonitorStatus);
        }

        [Fact]
        public void AStoppedItemAndACallAuctionQuoteFireNothing()
        {
            var stopped = Item(MonitorStatus.Disabled);
            var running = Item(MonitorStatus.Running);
            int fired = 0;
            stopped.Triggered = running.Triggered = (s, e) => fired++;

            stopped.HandleSnapshot(Snapshot("600000", 6m));
            running.HandleSnapshot(Snapshot("600000", 6m, bid1: 10m, offer1: 10m));

            Assert.Equal(0, fired);
            Assert.Equal(MonitorStatus.Running, running.MonitorStatus);
        }

        [Fact]
        public void ATurnoverItemChecksTheShippedTradingHoursOnEachQuote()
        {
            // A turnover rule on a code of the default stock class: its time check reads the
            // shipped TradeParams, so a quote at limit-up below the turnover fires only in hours.
            var strategy = CoreGlobal.Run(() => new QuantityStrategy { StockType = "00", ExchangeType = "1", TotalBalance = 1.5 });
            var item = new MonitorItem { MarketCode = "SH", StockCode = "600000", Strategy = strategy, MonitorStatus = MonitorStatus.Running };
            int fired = 0;
            item.Triggered = (s, e) => fired++;
            var quote = Snapshot("600000", 10m);
            quote.LastPrice = quote.UpPrice = 11m;
            // At limit-up no one offers.
            quote.OfferInfos.Clear();
            quote.PreClose = quote.OpenPrice = 10m;
            quote.TotalBalance = 14000m;

            var inHours = CoreGlobal.Run(() => TradeHelper.IsTradeTime("00", "1", strategy.NodeType));
            CoreGlobal.Run(() => { item.HandleSnapshot(quote); return 0; });
            Assert.Equal(inHours ? 1 : 0, fired);
        }
    }
}
