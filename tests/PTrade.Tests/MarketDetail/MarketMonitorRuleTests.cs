using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.MarketDetail
{
    // The chart's monitor dialog (031 MarketMonitorComfirmViewModel) publishes a sell rule that 028
    // keeps as a MarketMonitorStrategyItem: within trading hours it fires once, when a continuous-trading
    // quote of its code reaches the trigger price.
    public class MarketMonitorRuleTests
    {
        private static QuoteSnapshot Snapshot(string code, decimal last, decimal bid1 = 9.99m, decimal offer1 = 10m)
        {
            var snapshot = new QuoteSnapshot { ProdCode = code, MarketCode = "SH", LastPrice = last };
            snapshot.BidInfos.Add(new BidOfferInfo { Price = bid1 });
            snapshot.OfferInfos.Add(new BidOfferInfo { Price = offer1 });
            return snapshot;
        }

        [Fact]
        public void TheSellRuleFiresOnceWhenTheLastPriceReachesTheTrigger()
        {
            var before = IoC.GetInstance;
            var user = CoreGlobal.Global.SecuUser;
            var events = new EventAggregator();
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            var hours = new ConfigItem { Key = "MarketMonitorRule" };
            hours.SetAttribute("STOCK_TYPE", "0");
            hours.SetAttribute("EXCHANGE_TYPE", "MM");
            hours.SetAttribute("trade_time", "00:00-24:00");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(hours);
            try
            {
                CoreGlobal.Global.SecuUser = new SecuUser { FundAccount = "F031" };
                var item = new MarketMonitorStrategyItem { MarketCode = "SH", StockCode = "600000", StockType = "0", ExchangeType = "MM", TriggerPrice = 10.5 };
                item.MonitorStatus = MarketMonitorStrategyStatus.Running;
                int fired = 0;
                item.Triggered = (s, e) => fired++;

                item.HandleSnapshot(Snapshot("600000", 10.4m));
                item.HandleSnapshot(Snapshot("600001", 11m));
                item.HandleSnapshot(Snapshot("600000", 11m, bid1: 11m, offer1: 11m));
                Assert.Equal(0, fired);

                item.HandleSnapshot(Snapshot("600000", 10.5m));
                item.HandleSnapshot(Snapshot("600000", 11m));
                Assert.Equal(1, fired);
                Assert.Equal(MarketMonitorStrategyStatus.Completed, item.MonitorStatus);
            }
            finally
            {
                CoreGlobal.Global.SecuUser = user;
                CoreGlobal.Global.SystemConfig["TradeParams"].Items.Remove(hours);
                IoC.GetInstance = before;
            }
        }
    }
}
