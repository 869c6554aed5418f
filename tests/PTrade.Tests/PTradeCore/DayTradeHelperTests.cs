using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The day-trade income summary prices the opened shares from the newest deals (entrust and
    // deal numbers compared as numbers), the oldest one needed counting only in part.
    public class DayTradeHelperTests
    {
        private static DealQryResponse Deal(string entrustNo, string businessId, int amount, double balance, double fare)
            => new DealQryResponse { EntrustNo = entrustNo, BusinessId = businessId, BusinessAmount = amount, BusinessBalance = balance, BusinessFare = fare };

        [Fact]
        public void OpenedSharesArePricedFromTheNewestDeals()
        {
            var deals = new[]
            {
                Deal("9", "1", 100, 1000, 5),
                Deal("10", "1", 100, 1100, 5),
                Deal("10", "2", 100, 1200, 5),
            };

            DayTradeHelper.GetOpenInfo(deals, 250, out var balance, out var fare);

            // Entrust 10 (deal 2, then deal 1) in full, then half of entrust 9.
            Assert.Equal(1200 + 1100 + 500, balance, 6);
            Assert.Equal(12.5, fare, 6);
        }
    }
}
