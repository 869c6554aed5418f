using System.Collections.Generic;
using System.Linq;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's day-trade strategy screen (DayTradeStrategyViewModel; it and its dialogs are WPF plug-ins Mono
    // cannot load) takes the first strategy of algo type '1' that the counter lists, builds a scheme of it
    // for the checked codes and lists the scheme's details; its pause and start dialogs send each checked
    // detail with the screen's strategy, its withdraw dialog (BatchWithdraw) each with its flags.
    public class DayTradeStrategyTests
    {
        [Fact]
        public void TheFirstOfferedStrategysDetailIsPausedStartedAndWithdrawnAndAPausedOneCannotPause()
        {
            var secu = Login.LoginTests.LogIn();
            var (strategy, detail, steps, withdrawn, status) = TradeDataTests.Run(() =>
            {
                PTradeCore.CoreGlobal.Global.SecuUser = secu;
                var first = TradeDataTests.Answer(secu.Api.StrategyInfoQry(new StrategyInfoQryRequest(secu) { AlgoType = '1' })).Result.First();
                var scheme = TradeDataTests.Answer(secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
                {
                    StrategyNo = first.StrategyNo, InitDate = secu.InitDate,
                    SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "000001", ExchangeType = "2", ReportAmount = 1000, EntrustBS = '1' } }
                })).Response.SchemeNo;
                List<StrategySchemeDetailQryResponse> Details() => TradeDataTests.Answer(secu.Api.QueryStrategySchemeDetail(new StrategySchemeDetailQryRequest(secu) { StrategyNo = first.StrategyNo }))
                    .Result.Where(d => d.SchemeNo == scheme).ToList();
                var listed = Details().Single();
                Reply Pause() => TradeDataTests.Answer(secu.Api.StrategySchemeDetailPause(new StrategySchemeDetailPauseRequest(secu) { SchemeDetailNo = listed.SchemeDetailNo, StrategyNo = first.StrategyNo }));
                var sent = new[] { Pause(), Pause(), TradeDataTests.Answer(secu.Api.StrategySchemeDetailBuild(new StrategySchemeDetailBuildRequest(secu) { SchemeDetailNo = listed.SchemeDetailNo, StrategyNo = first.StrategyNo })) };
                var withdrawn = TradeDataTests.Answer(secu.Api.StrategySchemeDetailWithdraw(new StrategySchemeDetailWithdrawRequest(secu) { SchemeDetailNo = listed.SchemeDetailNo, OfFlag = ' ', CloseFlag = '0' }));
                return (first, listed, sent, withdrawn, Details().Single().SchemeDetailStatus);
            });

            Assert.Equal(601, strategy.StrategyNo);
            Assert.Equal('1', detail.SchemeDetailStatus);
            Assert.False(steps[0].HasError, steps[0].ErrorInfo);
            Assert.True(steps[1].HasError);
            Assert.False(steps[2].HasError, steps[2].ErrorInfo);
            Assert.False(withdrawn.HasError, withdrawn.ErrorInfo);
            Assert.Equal('6', status);
        }
    }
}
