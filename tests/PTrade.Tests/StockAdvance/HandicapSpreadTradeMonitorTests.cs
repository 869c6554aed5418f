using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The handicap-spread monitor keeps its position and last buy price from the orders that the
    /// screen hands it; the sell basis is measured against that buy price.
    /// </summary>
    public class HandicapSpreadTradeMonitorTests
    {
        private static EntrustQryResponse Order(string no, char bs, int filled, double price)
        {
            return new EntrustQryResponse { EntrustNo = no, EntrustBS = bs, BusinessAmount = filled, BusinessPrice = price };
        }

        [Fact]
        public void PositionIsBoughtLessSoldAndAnUpdatedOrderReplacesItsOldFill()
        {
            var monitor = new HandicapSpreadTradeMonitorInfo { StockCode = "600000", ExchangeType = "1" };

            monitor.HandleEntrustInfo(Order("1", '1', 300, 10.0));
            monitor.HandleEntrustInfo(Order("2", '2', 100, 10.2));
            monitor.HandleEntrustInfo(Order("1", '1', 500, 10.1));

            Assert.Equal(400, monitor.Position);
            Assert.Equal(10.1, monitor.LastBuyPrice);
        }

        [Fact]
        public void ABulkQueryOnlyRefreshesOrdersTheMonitorAlreadyTracks()
        {
            var monitor = new HandicapSpreadTradeMonitorInfo { StockCode = "600000", ExchangeType = "1" };
            monitor.HandleEntrustResponse("1", '1', 10.0);

            monitor.UpdateEntrustInfos(new System.Collections.Generic.List<EntrustQryResponse> { Order("1", '1', 200, 10.0), Order("9", '1', 900, 9.0) });

            Assert.Equal(200, monitor.Position);
        }

        [Fact]
        public void EachTickMeasuresTheBasisFromTheBookAndHandsTheQuoteToTheScreensOrderDecision()
        {
            // The screen's order decision (HandleUpdateQuote) runs on the monitor's tick with the
            // quote the tick read; it buys when the buy basis reaches the monitor's BuyBasis.
            var monitor = new HandicapSpreadTradeMonitorInfo { StockCode = "600000", ExchangeType = "1", MarketCode = "SH", TimeInterval = 1, MonitorParameter = new HandicapSpreadTradeMonitorParameter() };
            var decided = new BlockingCollection<QuoteSnapshot>();
            monitor.SetHandleMonitorAction((m, q) => decided.Add(q));
            monitor.StartMonitor();
            var quote = new QuoteSnapshot
            {
                ProdCode = "600000", MarketCode = "SH", ChangePct = 1.5m, LastPrice = 10.02m,
                BidInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = 10.01m, Amount = 10 } },
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = 10.03m, Amount = 10 } }
            };

            monitor.HandleQuoteSnapshot(quote);

            Assert.True(decided.TryTake(out var handed, TimeSpan.FromSeconds(5)), "no tick");
            monitor.StopMonitor();
            Assert.Same(quote, handed);
            Assert.Equal(0.02, monitor.CurrentBuyBasis);
            // No buy has filled yet, so the sell basis is measured against a buy price of 0.
            Assert.Equal(10.03, monitor.CurrentSellBasis);
            Assert.Equal(0.015, monitor.UpDownPercent, 3);
        }
    }
}
