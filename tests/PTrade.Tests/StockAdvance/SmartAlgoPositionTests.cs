using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Menu;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The smart-algo tool (018 SmartAlgoTradeViewModel) asks the container for its position tab by the name
    // QuerySchemeHisPositionViewModel exports (a WPF plug-in Mono cannot make). The tab lists what the selected
    // scheme of the tool's strategy (the first of algo type '0') traded of each code over the settings' dates:
    // here a scheme ordered as the entrust panel sends it, whose buy the counter fills at the last price.
    public class SmartAlgoPositionTests
    {
        [Fact]
        public void ThePositionTabListsWhatTheSchemeBoughtOfEachCode()
        {
            const string tab = "QuerySchemeHisPositionViewModel";
            Assert.Contains("Bribebex.PTrade.Stock.Advance.ViewModels.SmartAlgoTradeViewModel", Exports.AskedFor[tab]);
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Advance.ViewModels." + tab }, Exports.ByContract[tab]);
            var secu = Login.LoginTests.LogIn();
            var rows = TradeDataTests.Run(() =>
            {
                var strategy = TradeDataTests.Answer(secu.Api.StrategyInfoQry(new StrategyInfoQryRequest(secu) { AlgoType = '0' })).Result.First();
                var scheme = TradeDataTests.Ok(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                {
                    StrategyNo = strategy.StrategyNo, SchemeName = strategy.StrategyName,
                    SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "600000", ExchangeType = "1", ReportAmount = 200, EntrustBS = '1' } }
                })).Response.SchemeNo;
                return TradeDataTests.Ok(secu.Api.QueryDayTradeStrategyFloatIncome(new DayTradeStrategyFloatIncomeQryRequest(secu)
                {
                    StrategyNo = strategy.StrategyNo, SchemeNo = scheme,
                    BeginDate = int.Parse(SettingService.GetStartDate().ToString("yyyyMMdd")), EndDate = int.Parse(SettingService.GetEndDate().ToString("yyyyMMdd"))
                })).Result;
            });

            var row = Assert.Single(rows);
            Assert.Equal(("600000", 200, 2100d, 0), (row.SchemeCode, row.BuyAmount, row.BuyBalance, row.SellAmount));
        }
    }
}
