using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.SmartInvest;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using SmartInvestServer;
using Xunit;

namespace PTrade.Tests.SmartInvest
{
    // The smart-invest screen (036's SmartInvestComponentViewModel, a WPF view model), past its permission
    // check: it logs in to the smart-invest server that the shipped settings name, the smart-invest stand-in,
    // and its scheme table (StrategySaveTable) saves a stock-picking scheme there and reads it back, back-tests it and trades it.
    [Collection("SmartInvest")]
    public class SmartInvestFactorTests
    {
        [Fact]
        public void TheScreenLogsInToTheShippedServerAndSavesAndReadsAScheme()
        {
            // The logged-in securities user, whom other tests of this process may have replaced.
            var user = LoginTests.LogIn();
            CoreGlobal.Global.SecuUser = user;
            var address = CoreGlobal.Global.SystemConfig.GetItem(QuantizationLoginHelper.QUANTIZATION_SMART_INVEST_SERVER).Items[0].Value;
            var events = new EventAggregator();
            var logins = new BlockingCollection<SmartInvestLoginMessage>();
            events.GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Subscribe(logins.Add);
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                using (new SmartInvestStandInServer(new Uri(address).Port).Start())
                {
                    // As the screen is made and opened: its user and paths, its login, then its session.
                    AIRobotStatic.USER_ID = user.FundAccount;
                    AIRobotStatic.SetQueryServer(SettingService.Read<bool>("IsQueryServer"));
                    QuantizationLoginHelper.SmartInvestAutoLogin(user.FundAccount, user.Password);
                    Assert.True(logins.TryTake(out var login, 30000), "no login");
                    Assert.True(login.IsLogin, login.Message);
                    AIRobotStatic.DoMain = CoreGlobal.Global.QuantizationContext.SmartInvestServer;
                    AIRobotStatic.svrContainer = CoreGlobal.Global.QuantizationContext.SmartInvestCookieContainer;
                    Assert.Equal(address, AIRobotStatic.DoMain);
                    Assert.Equal(0, AIRobotStatic.Api.AIDateSetting("20991231").ErrorNo);

                    var scheme = new StrategyFactorDetailInfo { factor_name = "低估值" };
                    scheme.model_id_list.Add("3");
                    scheme.strategy.pe_times_high = 30m;
                    scheme.entrust.capital_use_ratio = 40m;
                    scheme.entrust.hold_days = 5m;
                    var saved = AIRobotStatic.Api.SaveFactorInfo(scheme);
                    Assert.True(0 == saved.ErrorNo, saved.ErrorInfo);

                    var read = AIRobotStatic.Api.QueryStrategyFactor(saved.Result.factor_id);
                    Assert.Equal(0, read.ErrorNo);
                    Assert.Equal("低估值", read.Result.factor_name);
                    Assert.Equal(new[] { "3" }, read.Result.model_id_list);
                    Assert.Equal(30m, read.Result.strategy.pe_times_high);
                    Assert.Equal(40m, read.Result.entrust.capital_use_ratio);
                    Assert.Equal(5m, read.Result.entrust.hold_days);
                    Assert.Equal(saved.Result.factor_id, AIRobotStatic.Api.QueryFactorInfoList().Result.factor_list.Single().factor_id);

                    // A back test of the scheme as the back-test screen (BacktestingDetail) sends it to the engine's check, its
                    // dates yyyy-MM-dd; the list gives them as the detail reads them back (Convert.ToDateTime).
                    var info = new BackTestInfo { factor_id = saved.Result.factor_id, start_date = new DateTime(2021, 1, 4).ToString("yyyy-MM-dd"), end_date = new DateTime(2021, 12, 31).ToString("yyyy-MM-dd"), start_balance = "1000000", testType = "0", frequency = "1d" };
                    var check = AIRobotStatic.Api.FactorBackTestCheck(info);
                    Assert.True(0 == check.ErrorNo, check.ErrorInfo);
                    var test = AIRobotStatic.Api.GetBackTestListInfo(1).Result.backtest_list.Single(b => b.backtest_id == check.Result.backtest_id);
                    Assert.Equal((new DateTime(2021, 1, 4), new DateTime(2021, 12, 31)), (Convert.ToDateTime(test.startTime), Convert.ToDateTime(test.endTime)));

                    // A strategy trade of two schemes as AIRobotTrade starts it (";id;,id;"): its factors give each id as the
                    // trade's factor grid (TradeFactorGrid) splits them, on ';', and their names.
                    var other = AIRobotStatic.Api.SaveFactorInfo(new StrategyFactorDetailInfo { factor_name = "高成长" }).Result.factor_id;
                    var trade = AIRobotStatic.Api.StrategyTradeStart(AIRobotStatic.frequency_zero, null, new List<TradeFactorKeyValue>(), ";" + saved.Result.factor_id + ";," + other + ";", AIRobotStatic.default_strategy_id);
                    Assert.True(0 == trade.ErrorNo, trade.ErrorInfo);
                    var traded = AIRobotStatic.Api.QueryTradeFactorInfo(trade.Result.trade_id).Result;
                    Assert.Equal(new[] { saved.Result.factor_id, other }, traded.factor_id_list.Split(';'));
                    Assert.Equal("低估值;高成长", traded.factor_name_list);

                    // The stock-picking result table (StockChooseResultTable): a result added is listed, and deleted by the code and time listed.
                    Assert.Equal(0, AIRobotStatic.Api.FilterStockResultAdd("600570.SH", "示例科技").ErrorNo);
                    var picked = AIRobotStatic.Api.FilterStockResultQry().Result.filter_result.Single();
                    Assert.Equal(("600570.SH", "示例科技"), (picked.stock_code, picked.stock_name));
                    // As the table reads the row: its time as yyyyMMddHHmmss, a stock added by hand as the model "Default" (listed first as 股票池).
                    Assert.Equal(DateTime.Today, DateTime.ParseExact(picked.create_time, "yyyyMMddHHmmss", null).Date);
                    Assert.Equal("Default", picked.model_id);
                    Assert.Equal(0, AIRobotStatic.Api.FilterStockResultDel(picked.stock_code, picked.create_time).ErrorNo);
                    Assert.Empty(AIRobotStatic.Api.FilterStockResultQry().Result.filter_result);
                }
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        // A stock-picking run asked of the engine (AIRobotBackTestEngine) while its back test still runs is refused, and
        // the screen that asked is told so through the engine's stock-picking event.
        [Fact]
        public void AStockPickAskedWhileABackTestRunsIsRefusedToTheScreen()
        {
            var address = CoreGlobal.Global.SystemConfig.GetItem(QuantizationLoginHelper.QUANTIZATION_SMART_INVEST_SERVER).Items[0].Value;
            using (new SmartInvestStandInServer(new Uri(address).Port).Start())
            using (var engine = new AIRobotBackTestEngine())
            {
                AIRobotStatic.DoMain = address;
                var refused = new List<StockChooseMessage>();
                engine.StockChooseEvent += (sender, message) => refused.Add(message);
                engine.ContinueBacktest("1", BackTestType.FactorBackTest);
                Assert.Null(engine.StartBacktest(new BackTestInfo(), BackTestType.FactorStockChoose));
                Assert.Equal((BackTestType.FactorStockChoose, -1), (refused.Single().ResultType, refused.Single().ResultNo));
            }
        }
    }
}
