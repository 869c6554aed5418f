using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // The funds and holdings that the cash user's trade data shows (SecuTradeData.QueryCapitalInfo
    // and QueryPositionInfo: the funds and holding screens of 074) with PTrade on (PTradeApi) are
    // those it shows on the shipped settings (UFTApi) for the same account of the counter's book.
    public class PTradeReadingsTests
    {
        [Fact]
        public void WithPTradeOnTheFundsAndHoldingsOfTheBookReadAsOnTheDefaultTradeApi()
        {
            // The logged-in users' kind of trade data, made afresh so that their own refreshes do not
            // answer the queries in between.
            var uft = TradeDataTests.Run(() => new SecuTradeData(LoginTests.LogIn()));
            var ptrade = TradeDataTests.Run(() => new SecuTradeData(LoginTests.LogInOnPTrade()));
            foreach (var data in new[] { uft, ptrade })
            {
                TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryCapitalInfo()));
                Assert.False(TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryPositionInfo())).HasError);
            }

            Assert.NotNull(ptrade.CapitalInfo);
            Assert.NotEqual(0, uft.CapitalInfo.CurrentBalance);
            Assert.NotEqual(0, uft.CapitalInfo.MarketValue);
            Assert.NotEqual(0, uft.CapitalInfo.FetchBalance);
            Assert.Equal((uft.CapitalInfo.CurrentBalance, uft.CapitalInfo.EnableBalance, uft.CapitalInfo.FetchBalance, uft.CapitalInfo.MarketValue),
                (ptrade.CapitalInfo.CurrentBalance, ptrade.CapitalInfo.EnableBalance, ptrade.CapitalInfo.FetchBalance, ptrade.CapitalInfo.MarketValue));
            var holding = uft.PositionInfos.Single(p => p.StockCode == "000001");
            var shown = ptrade.PositionInfos.Single(p => p.StockCode == "000001");
            Assert.NotEqual(0, holding.CostPrice);
            Assert.Equal((holding.CurrentAmount, holding.EnableAmount, holding.CostPrice, holding.MarketValue), (shown.CurrentAmount, shown.EnableAmount, shown.CostPrice, shown.MarketValue));
        }
    }
}
