using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.DayTrade
{
    // The day-trade panels with System/EnablePTrade on: DayTradeSecuService checks the order against
    // the quota of the holdings that PTradeApi's position query (362839) gives, and sends it through
    // PTradeApi's awaited plain order (362200), whose reply reads the local time through a hidden
    // format (README: PTradeApi); the user's order list then shows what the counter took.
    public class DayTradePTradeTests
    {
        [Fact]
        public void WithPTradeOnTwoDayTradeOrdersOnAHeldStockReachTheOrderListAndOneOfNoneIsRefused()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var data = (SecuTradeData)secu.TradeData;
            string[] Sells() => data.GetEntrustInfos(e => e.StockCode == "600000" && e.EntrustBS == '2').Select(e => e.EntrustNo).ToArray();
            var (positions, before, none) = TradeDataTests.Run(() =>
            {
                var user = PTradeCore.CoreGlobal.Global.SecuUser;
                PTradeCore.CoreGlobal.Global.SecuUser = secu;
                try
                {
                    TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo());
                    TradeDataTests.Query(() => secu.TradeData.QueryEntrustInfo());
                    var listed = Sells();
                    var service = new DayTradeSecuService();
                    service.Entrust("600000", "1", 10.8, 100, '2', "0").Wait();
                    service.Entrust("600000", "1", 10.9, 100, '2', "0").Wait();
                    return (secu.TradeData.PositionInfos.ToList(), listed, service.Entrust("600000", "1", 10.8, 0, '2', "0").Result);
                }
                finally
                {
                    PTradeCore.CoreGlobal.Global.SecuUser = user;
                }
            });

            Assert.Equal(positions.Count, positions.Select(p => p.StockCode).Distinct().Count());
            Assert.True(none.HasError);
            TradeDataTests.Run(() => TradeDataTests.Query(() => secu.TradeData.QueryEntrustInfo()));
            Assert.True(Sells().Except(before).Count() >= 2);
        }
    }
}
