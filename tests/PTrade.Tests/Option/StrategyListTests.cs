using System.Linq;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The day-trade strategy list (PTradeApi.StrategyInfoQry, read by 018's DayTradeStrategyViewModel
    // and SmartAlgoService) goes out under the function number of the UST option exercise (362500):
    // the counter answers each as what it is.
    public class StrategyListTests
    {
        // Two T+0 schemes of the logged-in account (10001), made as 063's scheme dialog makes them,
        // with strategies 611 and 612: the strategy list names both; an exercise of amount 0 is still refused.
        [Fact]
        public void TheStrategyListNamesTheStrategiesOfTheAccountsSchemesAndAnExerciseIsStillAnExercise()
        {
            var secu = Login.LoginTests.LogIn();
            var option = Login.LoginTests.OptionLogIn();
            var (strategies, exercise) = Infrastructure.TradeDataTests.Run(() =>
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
                return (Infrastructure.TradeDataTests.Answer(secu.Api.StrategyInfoQry(new StrategyInfoQryRequest(secu) { AlgoType = '1' })),
                    Infrastructure.TradeDataTests.Answer(option.Api.UstExercise(new OptionEntrustRequest(option)
                    {
                        StockAccount = "A000010003", ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'X', EntrustAmount = 0, EntrustPrice = 2.5
                    })));
            });

            Assert.False(strategies.HasError, strategies.ErrorInfo);
            Assert.Contains(strategies.Result, s => s.StrategyNo == 611);
            Assert.Contains(strategies.Result, s => s.StrategyNo == 612);
            Assert.True(exercise.HasError);
            Assert.Contains("exercise amount", exercise.ErrorInfo);
        }
    }
}
