using System;
using System.Linq;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's instrument tools that show what the counter keeps for the account, each through the
    // logged-in user's trade API as shipped (UFTApi, which hands these to its PTradeApi): the
    // abnormal-behaviour risk triggers (QueryAbnormalBehaviorRiskTriggerViewModel, a tool plug-in
    // Mono cannot make), the day's strategy signals (StrategySignalViewModel, likewise) and the
    // day-trade strategy's risk dialog (DayTradeStrategyRiskSetViewModel, a WPF screen).
    public class ToolCounterQueriesTests
    {
        // The live query lists the account's triggers with their parameters; the history those of its
        // dates.
        [Fact]
        public void TheRiskTriggerToolListsTheAccountsTriggersAndTheHistoryThoseOfItsDates()
        {
            var secu = LoginTests.LogIn();
            var (live, january) = TradeDataTests.Run(() => (
                TradeDataTests.Answer(secu.Api.QueryRiskTriggerInfo(new RiskTriggerInfoQryRequest(secu))),
                TradeDataTests.Answer(secu.Api.QueryHisRiskTriggerInfo(new RiskTriggerInfoQryRequest(secu) { StartDate = 20250101, EndDate = 20250131 }))));

            Assert.False(live.HasError, live.ErrorInfo);
            var trigger = Assert.Single(live.Result);
            Assert.Equal(("10001", "600000", "1", 1), (trigger.FundAccount, trigger.StockCode, trigger.ExchangeType, trigger.GroupNo));
            Assert.Equal((50d, 62d), (trigger.RiskParameterA, trigger.ParameterATrigger));
            Assert.Contains("Param", trigger.RiskIndexDescription);
            Assert.Equal(20250102, Assert.Single(january.Result).InitDate);
        }

        // The tool's refresh asks for today's signals.
        [Fact]
        public void TheStrategySignalToolListsTheDaysSignals()
        {
            var secu = LoginTests.LogIn();
            int today = TradeDataTests.Today;
            var signals = TradeDataTests.Call(() => secu.Api.QueryStrategySignal(new StratetgySignalRequest(secu) { CreateDate = today }));

            Assert.False(signals.HasError, signals.ErrorInfo);
            var signal = Assert.Single(signals.Result);
            Assert.Equal((today, "600000", "1", '1'), (signal.CreateDate, signal.StockCode, signal.ExchangeType, signal.EntrustBS));
        }

        // The dialog opens with the account's setting (off until set), saves its threshold (a percentage
        // sent as a fraction, as SetRiskInfo sends it) and opens with it again.
        [Fact]
        public void TheDayTradeRiskDialogSavesItsSettingAndOpensWithIt()
        {
            var secu = LoginTests.LogIn();
            Reply<DayTradeStrategyRiskSetResponse> Save(double threshold) => TradeDataTests.Answer(secu.Api.DayTradeStrategyRiskSet(new DayTradeStrategyRiskSetRequest(secu)
            {
                RiskEnableFlag = '1', PtformulaType = '0', ThresholdValue = threshold
            }));
            var (opened, saved, reopened) = TradeDataTests.Run(() => (
                TradeDataTests.Answer(secu.Api.QueryDayTradeStrategyRiskInfo(new DayTradeStrategyRiskInfoQryRequest(secu))), Save(5 / 100.0),
                TradeDataTests.Answer(secu.Api.QueryDayTradeStrategyRiskInfo(new DayTradeStrategyRiskInfoQryRequest(secu)))));

            Assert.False(opened.HasError, opened.ErrorInfo);
            Assert.NotEqual('1', opened.Response.RiskEnableFlag);
            Assert.False(saved.HasError, saved.ErrorInfo);
            Assert.Equal(('1', '0', 0.05), (reopened.Response.RiskEnableFlag, reopened.Response.PtformulaType, reopened.Response.ThresholdValue));
        }
    }
}
