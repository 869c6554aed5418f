using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The day-trade strategy list (PTradeApi.StrategyInfoQry, read by 018's DayTradeStrategyViewModel
    // and SmartAlgoService).
    public class StrategyListTests
    {
        // Two T+0 schemes of the logged-in account (10001), made as 063's scheme dialog makes them,
        // with strategies 611 and 612: the strategy list names both.
        [Fact]
        public void TheStrategyListNamesTheStrategiesOfTheAccountsSchemes()
        {
            var secu = Login.LoginTests.LogIn();
            var strategies = Infrastructure.TradeDataTests.Run(() =>
            {
                foreach (var no in new[] { 611, 612 })
                {
                    var scheme = Infrastructure.TradeDataTests.Answer(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                    {
                        StrategyNo = no, SchemeName = "T0",
                        SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "000001", ExchangeType = "2", ReportAmount = 100, EntrustBS = '1' } }
                    }));
                    Assert.False(scheme.HasError, scheme.ErrorInfo);
                }
                return Infrastructure.TradeDataTests.Answer(secu.Api.StrategyInfoQry(new StrategyInfoQryRequest(secu) { AlgoType = '1' }));
            });

            Assert.False(strategies.HasError, strategies.ErrorInfo);
            Assert.Contains(strategies.Result, s => s.StrategyNo == 611);
            Assert.Contains(strategies.Result, s => s.StrategyNo == 612);
        }
    }
}
