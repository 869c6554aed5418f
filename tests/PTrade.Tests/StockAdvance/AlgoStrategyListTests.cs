using Bribebex.PTrade.Stock.Advance;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The algo bar's strategy list (AlgoBarService.RefreshStrategyInfos, after the login and on each
    // refresh) asks the counter through the logged-in user's trade API for the strategies it offers,
    // each under its provider.
    public class AlgoStrategyListTests
    {
        [Fact]
        public void TheAlgoBarListsTheOfferedStrategiesUnderTheirProviders()
        {
            LoginTests.LogIn();
            var reply = TradeDataTests.Run(() => TradeDataTests.Answer(AlgoBarService.GetAlgoBarServiceInstance(1).RefreshStrategyInfos()));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Contains(reply.Response.StrategyInfos, s => s.StrategyId == 701 && s.StrategyProviderId == 7);
            Assert.Contains(reply.Response.StrategyProviders, p => p.StrategyProviderId == 7 && p.StrategyProviderName.Length > 0);
        }
    }
}
