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
    // and its scheme table (StrategySaveTable) saves a stock-picking scheme there and reads it back.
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

                    // A stock model added (the model table) is collected; a back test is checked on its dates (refused out of
                    // order) and numbered; a trade started is the user's trade; the new-stock list holds none.
                    var model = AIRobotStatic.Api.AddStrategyModel(new StrategyModelDetailInfo { pe_times = 20m });
                    Assert.True(0 == model.ErrorNo, model.ErrorInfo);
                    Assert.Equal(new[] { model.Result.model_id }, AIRobotStatic.Api.QueryStrategyCollect().Result.model_id_list);
                    var test = new BackTestInfo { testType = "factor", factor_id = saved.Result.factor_id, start_date = "20200630", end_date = "20200102", frequency = "1d", start_balance = "1000000" };
                    Assert.Equal(-2, AIRobotStatic.Api.FactorBackTestCheck(test).ErrorNo);
                    test.end_date = "20201231";
                    Assert.Equal(new[] { "20200630", "20201231" }, AIRobotStatic.Api.StrategyBackTestCheck(test).Result.date);
                    var trade = AIRobotStatic.Api.StrategyTradeStart("1d", null, new List<TradeFactorKeyValue>(), saved.Result.factor_id);
                    Assert.True(0 == trade.ErrorNo, trade.ErrorInfo);
                    Assert.Equal(trade.Result.trade_id, AIRobotStatic.Api.GetStrategyTradeInfo().Result.trade_id);
                    Assert.Empty(AIRobotStatic.Api.GetNewStockInfo().Result.ipo_stock_list);

                    // The models export with an imported one; a back test keeps its scheme's model and entrust settings, logs its
                    // start, is listed and renamed (a name is required), and is deleted once; it holds no result rows.
                    Assert.Equal(0, AIRobotStatic.Api.ImportStrategyAllModel("v1", new[] { new KeyValuePair<string, string>("pe_times", "15") }).ErrorNo);
                    Assert.Equal(2, AIRobotStatic.Api.ExportStrategyAllModel().Result.model_info_list.Count);
                    read.Result.model_id_list = new List<string> { model.Result.model_id };
                    Assert.Equal(0, AIRobotStatic.Api.ModFactorInfo(read.Result).ErrorNo);
                    Assert.Equal(model.Result.model_id, AIRobotStatic.Api.QueryBackTestStrategyModel(saved.Result.factor_id).Result.model_id.ToString());
                    var id = AIRobotStatic.Api.FactorBackTestCheck(test).Result.backtest_id;
                    AIRobotStatic.Api.FactorBackTestStart(test, id);
                    Assert.Empty(AIRobotStatic.Api.FactorBackTestQry(id, "0").Result.factor_info_list);
                    Assert.Contains("running", AIRobotStatic.Api.GetStrategyBacktestNormalLog(false, id, "0").Result.log_content);
                    Assert.Equal(-2, AIRobotStatic.Api.ModStrategyName(id, "").ErrorNo);
                    Assert.Equal(0, AIRobotStatic.Api.ModStrategyName(id, "回测一").ErrorNo);
                    Assert.Contains(AIRobotStatic.Api.GetBackTestListInfo(1).Result.backtest_list, b => b.backtest_id == id && b.name == "回测一");
                    Assert.Equal(saved.Result.factor_id, AIRobotStatic.Api.GetBackTestFactorInfo(id, test.start_date, test.end_date).Result.factor_id_list);
                    Assert.Equal(40m, AIRobotStatic.Api.QueryBacktestEntrust(id).Result.capital_use_ratio);
                    Assert.Equal(0, AIRobotStatic.Api.DelStrategyId(id).ErrorNo);
                    Assert.Equal(-1, AIRobotStatic.Api.DelStrategyId(id).ErrorNo);

                    // The running trade's records: no orders (an unknown trade refused), nothing to withdraw, its start logged,
                    // no result points, and the scheme it trades.
                    var tradeId = trade.Result.trade_id;
                    Assert.Empty(AIRobotStatic.Api.StrategyTradeEntrustInfoQry(tradeId, "20201231").Result.orders);
                    Assert.Equal(-1, AIRobotStatic.Api.StrategyTradePositionInfoQry("0", "20201231").ErrorNo);
                    Assert.Equal(-1, AIRobotStatic.Api.WithDrawEntrustStock(tradeId, "1").ErrorNo);
                    Assert.Contains("Runing", AIRobotStatic.Api.GetStrategyTradeLog(tradeId, "0").Result.log_content);
                    Assert.Empty(AIRobotStatic.Api.QueryStrategyTradeResult(tradeId, 1).Result.result.overallReturn.value);
                    Assert.Equal(saved.Result.factor_id, AIRobotStatic.Api.QueryTradeFactorInfo(tradeId).Result.factor_id_list);
                    Assert.Equal(0, AIRobotStatic.Api.PositionSellAll(tradeId).ErrorNo);

                    // A stock-picking result is kept until deleted; no custom sell-cycle strategy is kept; an IPO order finds no new stock.
                    Assert.Equal(-2, AIRobotStatic.Api.FilterStockResultAdd(null, null).ErrorNo);
                    Assert.Equal(0, AIRobotStatic.Api.FilterStockResultAdd("600570", "恒生电子").ErrorNo);
                    var picked = AIRobotStatic.Api.FilterStockResultQry().Result.filter_result.Single();
                    Assert.Equal(0, AIRobotStatic.Api.FilterStockResultDel(picked.stock_code, picked.create_time).ErrorNo);
                    Assert.Empty(AIRobotStatic.Api.FilterStockResultQry().Result.filter_result);
                    Assert.Empty(AIRobotStatic.Api.CustomStrategyInfoInfoQry().Result.custom_strategy_list);
                    Assert.Equal(-1, AIRobotStatic.Api.DelCustomStrategyInfo("1").ErrorNo);
                    Assert.Empty(AIRobotStatic.Api.GetNewStockLuckInfo().Result.ipo_result_list);
                    Assert.Equal(-1, AIRobotStatic.Api.EntrustNewStock(new NewStockEntrustInfo { exchange_type = "1", stock_code = "732001", order_amount = "1000", order_price = "10" }).ErrorNo);
                }
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
