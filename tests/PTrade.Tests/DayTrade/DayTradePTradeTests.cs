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
    // PTradeApi's awaited plain order (362200); the user's order list then shows it.
    public class DayTradePTradeTests
    {
        [Fact]
        public void WithPTradeOnTwoDayTradeOrdersOnAHeldStockAreNumberedAndListedAndOneOfNoneIsRefused()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var (positions, orders, none) = TradeDataTests.Run(() =>
            {
                var before = PTradeCore.CoreGlobal.Global.SecuUser;
                PTradeCore.CoreGlobal.Global.SecuUser = secu;
                try
                {
                    TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo());
                    var service = new DayTradeSecuService();
                    var sent = new[] { service.Entrust("600000", "1", 10.8, 100, '2', "0").Result, service.Entrust("600000", "1", 10.9, 100, '2', "0").Result };
                    return (secu.TradeData.PositionInfos.ToList(), sent, service.Entrust("600000", "1", 10.8, 0, '2', "0").Result);
                }
                finally
                {
                    PTradeCore.CoreGlobal.Global.SecuUser = before;
                }
            });

            Assert.Equal(positions.Count, positions.Select(p => p.StockCode).Distinct().Count());
            Assert.All(orders, o => Assert.False(o.HasError, o.ErrorInfo));
            Assert.True(none.HasError);
            var numbers = orders.Select(o => ((Reply<EntrustResponse>)o).Response.EntrustNo).ToList();
            TradeDataTests.Run(() => TradeDataTests.Query(() => secu.TradeData.QueryEntrustInfo()));
            var listed = ((SecuTradeData)secu.TradeData).GetEntrustInfos(e => numbers.Contains(e.EntrustNo));
            Assert.All(numbers, n => Assert.Single(listed, e => e.EntrustNo == n && e.StockCode == "600000" && e.EntrustBS == '2'));
        }
    }
}
