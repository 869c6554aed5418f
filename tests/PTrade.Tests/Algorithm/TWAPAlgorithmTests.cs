using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using PTrade.Tests.PTradeCore;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Algorithm
{
    // The TWAP algorithm (019 BasketAutoImportViewModel: new TWAPAlgorithm, Init, then its one-second
    // pass) splits the plan evenly over the time slices, in whole lots, at the quoted price.
    public class TWAPAlgorithmTests
    {
        // Opens the one-second pass to a test-given clock.
        private class ClockedTWAP : TWAPAlgorithm
        {
            public void Pass(int time) => CoreGlobal.Run(() => { OrderCore(time); return 0; });
        }

        [Fact]
        public void ThePlanGoesOutInWholeLotsSpreadOverTheSlices()
        {
            var item = new ConfigItem { Key = "TWAP" };
            item.SetAttribute("STOCK_TYPE", "T1");
            item.SetAttribute("amount_step", "100");
            item.SetAttribute("amount_min", "100");
            item.SetAttribute("price_step", "0.01");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);

            var twap = new ClockedTWAP
            {
                StockCode = "600519", MarketCode = "XSHG", ExchangeType = "1", StockType = "T1", EntrustBS = '1',
                PlanAmount = 1000, RemainAmount = 1000,
                // 9:30 to 10:00 in slices of ten minutes: three slices.
                Parameter = new TWAPAlgorithmParameter { BeginTime = 93000, EndTime = 100000, SliceTimeStep = 600, MaxEntrustAmount = 100000, EntrustInterval = 5, Handicap = Handicap.LastPrice },
            };
            var orders = new BlockingCollection<AlgorithmOrder>();
            twap.AlgorithmOrderCreated += e => orders.Add(e.AlgorithmOrder);
            twap.Init();
            ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot
            {
                ProdCode = "600519", MarketCode = "XSHG", LastPrice = 10.5m, UpPrice = 11.55m, DownPrice = 9.45m,
                BidInfos = new List<BidOfferInfo>(), OfferInfos = new List<BidOfferInfo>(),
            });

            int Next()
            {
                Assert.True(orders.TryTake(out var o, TimeSpan.FromSeconds(5)));
                Assert.Equal(10.5, o.EntrustPrice);
                Assert.Equal('0', o.EntrustType);
                return o.EntrustAmount;
            }

            // First slice: a third of 1000, rounded up to 334, placed as 300.
            twap.Pass(93000);
            Assert.Equal(300, Next());
            // Its 34 left is under a lot: nothing more in this slice.
            twap.Pass(93010);
            Assert.Equal(700, twap.RemainAmount);
            // Second slice: half of 700 is 350, placed as 300; the last slice takes the 400 left.
            twap.Pass(94000);
            Assert.Equal(300, Next());
            twap.Pass(95000);
            Assert.Equal(400, Next());
            Assert.Equal(0, twap.RemainAmount);
            Assert.Equal(1000, twap.OrderAmount);
            Assert.Equal(0, orders.Count);
        }

        [Fact]
        public void AnAlgorithmWithoutSliceParametersIsRefused()
        {
            var twap = new TWAPAlgorithm { StockCode = "600519", MarketCode = "XSHG" };
            Assert.Throws<ArgumentException>(() => twap.Init());
        }
    }
}
