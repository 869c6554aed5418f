using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's algo KPA and TCA pages, the net value analysis and the algo bar (WPF plug-ins Mono cannot
    // make), each through the call it makes on the logged-in user's trade API.
    public class AlgoPagesAndNetValueTests
    {
        // The KPA and TCA pages take their Shanghai and Shenzhen home addresses from the counter
        // (AlgoBusIpAddressQry, which UFTApi hands to its PTradeApi), the first row.
        [Fact]
        public void TheAlgoPagesTakeTheirHomeAddressesFromTheCounter()
        {
            var secu = LoginTests.LogIn();
            var reply = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.AlgoBusIpAddressQry(new AlgoBusIpAddressQryRequest(secu))));

            Assert.False(reply.HasError, reply.ErrorInfo);
            var first = reply.Result.First();
            Assert.StartsWith("http://127.0.0.1/", first.HomePage);
            Assert.StartsWith("http://127.0.0.1/", first.SZHomePage);
            Assert.NotEqual(first.HomePage, first.SZHomePage);
        }

        // With PTrade on, the analysis asks the counter to value the account over the dates, then lists the
        // days' net values, today's among them.
        [Fact]
        public void TheNetValueAnalysisListsTodaysValueOfTheAccount()
        {
            var secu = LoginTests.LogInOnPTrade();
            var api = (PTradeApi)secu.Api;
            int today = TradeDataTests.Today, monthAgo = int.Parse(DateTime.Today.AddMonths(-1).ToString("yyyyMMdd"));
            var (analysis, values) = TradeDataTests.Run(() => (
                TradeDataTests.Answer(api.NetValueAnalysis(new NetValueAnalysisRequest(secu) { BeginDate = monthAgo, EndDate = today })),
                TradeDataTests.Answer(api.QueryNetValue(new NetValueQryRequest(secu) { BeginDate = monthAgo, EndDate = today }))));

            Assert.False(analysis.HasError, analysis.ErrorInfo);
            Assert.False(values.HasError, values.ErrorInfo);
            var day = Assert.Single(values.Result);
            Assert.Equal(today, day.InitDate);
        }

        // With PTrade on, the algo bar's service loads the strategies offered by their numbers as it
        // starts (its H5 strategy list), which its scheme details name.
        [Fact]
        public void TheAlgoBarLoadsTheOfferedStrategiesByTheirNumbers()
        {
            var secu = LoginTests.LogInOnPTrade();
            var strategies = AlgoToolSettingsTests.Run(secu, () =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(202);
                TradeDataTests.Answer(service.CurrUserQueryAlgoEnityAsync().ContinueWith(t => t.Exception));
                return service.algoAllStrategyDictionary;
            });

            Assert.True(strategies.ContainsKey(701));
            Assert.NotEmpty(strategies[701].StrategyName);
        }
    }
}
