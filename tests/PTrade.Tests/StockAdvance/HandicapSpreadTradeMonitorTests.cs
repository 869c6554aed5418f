using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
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
    }
}
