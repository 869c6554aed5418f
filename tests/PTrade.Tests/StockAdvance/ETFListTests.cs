using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The ETF arbitrage and ETF trend tools (018 ETFAutoArbitrageViewModel, NewETFTrendViewModel, WPF
    // plug-ins) open with the counter's ETF list and load an ETF's basket by its creation code, each
    // through the logged-in user's trade API: UFTApi as shipped (333011, 330401), PTradeApi with PTrade
    // on (362808, 362809). The list gives each ETF's status, by which the fast trade's ETF tab
    // (QueryETFCodeViewModel) drops one on the creation and redemption ban list, as the shipped 510300 is.
    public class ETFListTests
    {
        [Fact]
        public void TheETFToolsListTheCountersETFsAndLoadABasketUnderEitherApi()
        {
            foreach (var secu in new[] { LoginTests.LogIn(), LoginTests.LogInOnPTrade() })
            {
                var (etf, basket) = TradeDataTests.Run(() =>
                {
                    var list = TradeDataTests.Answer(secu.Api.QueryETFCode(new ETFCodeQryRequest(secu)));
                    Assert.False(list.HasError, list.ErrorInfo);
                    Assert.Equal(new[] { ("510050", '0'), ("510300", '1') }, list.Result.Select(e => (e.FundCode, e.Status)));
                    var listed = list.Result[0];
                    return (listed, TradeDataTests.Answer(secu.Api.QueryETFComponent(new ETFComponentQryRequest(secu) { StockCode = listed.StockCode, ExchangeType = listed.ExchangeType })));
                });

                Assert.Equal(("1", 60000), (etf.ExchangeType, etf.ReportUnit));
                Assert.False(basket.HasError, basket.ErrorInfo);
                Assert.Equal(new[] { ("600000", "1", 10000), ("000001", "2", 5000) }, basket.Result.Select(c => (c.ComponentCode, c.ComponentMarket, c.ComponentAmount)));
                Assert.All(basket.Result, c => Assert.NotEmpty(c.ComponentName));
            }
        }
    }
}
