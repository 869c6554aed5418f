using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using QuantizationLoginHelper = Bribebex.PTrade.Core.QuantizationLoginHelper;
using Bribebex.PTrade.Quantization;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.BackTesting;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Quantization
{
    // The strategy mall (037's StrategyMallViewModel, a WPF view model) logs the user in as the quant screens
    // do (QuantizationLoginHelper.AutoLogin) to the quant server that the shipped settings name, the quant
    // stand-in; its trade screen (025's StrategyMallTradeViewModel) then starts, watches and stops its
    // strategy through the quant request client that the session gives it.
    [Collection("Back-test servers")]
    public class StrategyMallTests
    {
        [Fact]
        public void TheMallLogsInToTheShippedQuantServerAndItsStartedStrategyIsMonitored()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            // The logged-in securities user, whom other tests of this process may have replaced.
            var user = LoginTests.LogIn();
            CoreGlobal.Global.SecuUser = user;
            var events = new EventAggregator();
            var logins = new BlockingCollection<QuantizationLoginMessage>();
            events.GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe(logins.Add);
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                QuantizationLoginHelper.AutoLogin(user.FundAccount, user.Password);
                Assert.True(logins.TryTake(out var login, 30000), "no login");
                Assert.True(login.IsLogin, login.Message);
                Assert.False(login.IsBackTest);

                // The mall's trade screen, loaded after the login, is the first to use the quant statics, which take the
                // session then (their static constructor, run again here: other tests of this process used them before).
                typeof(QuantizationStatic).TypeInitializer.Invoke(null, null);
                var host = new Uri(CoreGlobal.Global.QuantizationContext.Server);
                Assert.Equal(ShippedBackTestServer.Server.Port, host.Port);
                Assert.Equal(user.FundAccount, CoreGlobal.Global.QuantizationContext.CookieContainer.GetCookies(host)["user_id"].Value);

                // The trade screen (StrategyMallTradeViewModel, which Mono cannot make) lists what its request (GetMallStrategy)
                // answers; the strategy started is the first answered, which the shipped list has in use, as the screen's choice.
                var mall = TradeDataTests.Run(() => TradeDataTests.Answer(user.Api.QueryStrategyMallMenu(new StratetgyMallMenuRequest(user))));
                Assert.False(mall.HasError, mall.ErrorInfo);
                var chosen = mall.Result.First();
                Assert.False(string.IsNullOrEmpty(chosen.StrategyName));

                // The trade screen's start (StartTrade): the mall strategy's parameters, a template strategy, its trade.
                var api = QuantizationStatic.GetApi();
                var account = QuantizationStatic.QuantizationUser;
                Assert.Equal(user.FundAccount, account);
                var parameters = api.StrategyMallParamsAdd(account, "", chosen.StrategyID, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ma", "5") });
                Assert.Equal(0, parameters.ErrorNo);
                // The entrust panel's template query (InitTemplateParams) finds the strategy's saved parameters.
                var query = api.StrategyMallTemplateParamsQuery(QuantizationStatic.StrategyMallTemplateId, QuantizationStatic.StrategyMallPublicId, chosen.StrategyID, QuantizationStatic.SmartTestId);
                Assert.Equal(0, query.ErrorNo);
                var template = api.TradeTemplateStrategyAdd(account);
                Assert.Equal(0, template.ErrorNo);
                var added = api.AddTrade("均线" + DateTime.Now, account, template.Result.strategy_id, "普通交易", "新币达", null, null, "正在停止", null);
                Assert.Equal("success", added.Status);

                // The screen's status query (its MonitorState) finds the trade monitored; stopped, it can start again.
                Assert.Equal("监控", api.TradeTemplateStatusQuery(account, null).Result.trade_status);
                Assert.Equal("success", api.StopTrade(added.Message).Status);
                Assert.Equal("启用", api.TradeTemplateStatusQuery(account, null).Result.trade_status);
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        // A mall row's suitable fund and forbid flag, set after the row is bound, tell the screen of the text and create
        // button they make.
        [Fact]
        public void ARowsFundAndForbidFlagReachTheirShownText()
        {
            var row = new Bribebex.PTrade.Quantization.Models.StrategyMallData { IsSucribe = true };
            var changed = new List<string>();
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            row.StrategySuitFund = "50";
            row.StrategyForbidFlag = "N";
            Assert.Contains("SuitFundText", changed);
            Assert.Contains("EnableCreate", changed);
            Assert.True(row.EnableCreate);
        }
    }
}
