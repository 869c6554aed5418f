using System.Linq;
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

        // On a strategy's pick the algo order panels (AlgoBarT0EntrustViewModel, AlgoEntrustViewModel) load its
        // parameters through the user's trade API, each with the control that shows it and its first value.
        [Fact]
        public void APickedStrategysParametersAreLoaded()
        {
            var secu = LoginTests.LogIn();
            var reply = TradeDataTests.Run(() =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(1);
                var strategy = TradeDataTests.Answer(service.RefreshStrategyInfos()).Response.StrategyInfos.Find(s => s.StrategyId == 701);
                return TradeDataTests.Answer(secu.Api.QueryStrategyParameters(new Bribebex.TradeApi.QueryStrategyParameterRequest(secu)
                {
                    ExchangeType = service.ExchangeType, AlgoSceneCode = strategy.AlgoSceneCode, StrategyProviderId = strategy.StrategyProviderId, StrategyId = strategy.StrategyId
                }));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(new[] { "LifeTime", "MaxRatio" }, reply.Result.Select(p => p.ParamName));
            Assert.Equal((Bribebex.TradeApi.AlgoControlDefine.NumberInput, "20"), (reply.Result[1].ControlDefine, reply.Result[1].Value));
        }
    }
}
