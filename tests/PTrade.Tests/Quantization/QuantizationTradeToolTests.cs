using System;
using System.IO;
using System.Linq;
using Bribebex.PTrade.Quantization.HttpRequest;
using PTrade.Tests.Menu;
using PTrade.Tests.PTradeCore;
using Xunit;
using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;

namespace PTrade.Tests.Quantization
{
    // The quant trade tool (025's QuantizationTradeViewModel: the list and buttons of QuantizationTradeInfoViewModel,
    // the log of QuantizationTradeMainViewModel, the charts and the quant settings page, WPF view models that Mono
    // cannot make) after the quant login to the shipped quant server, the back-test stand-in, through the request
    // client that the quant statics give the screens.
    [Collection("Back-test servers")]
    public class QuantizationTradeToolTests
    {
        /// <summary>The upload button (OnUpLoad): a strategy file, kept as a strategy that the add dialog lists.</summary>
        private static QuantizationStrategy Upload(IHttpRequestApi api, string code)
        {
            var file = Path.Combine(Path.GetTempPath(), "均线" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".yolsp");
            File.WriteAllText(file, code);
            Assert.Equal(0, api.UpLoadStrategyFile("/platform/users/file", file).ErrorNo);
            return api.QueryStrategyInfos(QuantizationStatic.UserName).Result.custom_strategy_list.Single(s => s.name == Path.GetFileNameWithoutExtension(file));
        }

        [Fact]
        public void ATradeAddedFromTheToolIsStartedPausedListedAndLoggedAndAnUnknownTradeIsRefused()
        {
            var api = QuantSession.Api();
            var strategy = Upload(api, "def initialize(context):\n    pass\n");
            var config = CoreGlobal.Global.SystemConfig;

            // The add button (OnAdded) asks the container for its dialog, AddQuantizationTradeViewModel. As it opens
            // (InitComboBoxes) the dialog offers the shipped business types of the account type, the first chosen, and
            // the user's strategies of that type, each named by its frequency (RefreshStrategyList).
            Assert.Equal("Bribebex.PTrade.Quantization.ViewModels.AddQuantizationTradeViewModel", Assert.Single(Exports.ByContract["CreateQuantizationTradeViewModel"]));
            var businessType = config.GetItem("交易调度类型" + QuantizationStatic.AccountType).Items[0].Value;
            var chosen = api.QueryStrategyInfos(QuantizationStatic.UserName).Result.custom_strategy_list.Single(s => s.business_type == businessType && s.id == strategy.id);
            Assert.Contains(config.GetItem("经典回测周期").Items, i => i.Key == chosen.frequency);

            // Its OK (AddTrade) sends the chosen strategy's frequency and mode; "S" closes it, and the list refreshes.
            Assert.Equal("S", api.AddTrade("均线交易", null, chosen.id, businessType, chosen.frequency, null, null, chosen.business_mode, null, "0", "0", "12:00:00").Status);

            // The refresh (OnRefresh) lists the trade, its frequency and business type by their shipped names.
            var id = api.QueryTradeInfosEx(string.Empty).Result.trade_info.Single(t => t.name == "均线交易").id;
            Func<QuantizationTradeInfo> listed = () => api.QueryTradeInfosEx(string.Empty).Result.trade_info.Single(t => t.id == id);
            Assert.Contains(config.GetItem("ciTradeFrequency").Items, i => i.Key == listed().frequency);
            Assert.Contains(config.GetItem("ciTradeBusinessType" + QuantizationStatic.AccountType).Items, i => i.Value == listed().business_type);

            // The row's start button (OnStarted): "1" refreshes the list at once, which lists the trade running (status
            // 0) with its strategy, whose code the selection reads.
            Assert.Equal("1", api.StartTrade(id).Status);
            Assert.Equal(0, listed().status);
            Assert.Equal(strategy.name, listed().strategy.name);
            Assert.Equal("def initialize(context):\n    pass\n", api.QueryTradeStrategyByTradeId(id).Result.content);

            // The pause button (OnPaused): "1", listed paused (4).
            Assert.Equal("1", api.PauseTrade(id).Status);
            Assert.Equal(4, listed().status);

            // The log page (CheckLogData): today's lines from the offset asked, none past their end.
            var today = DateTime.Today.ToString("yyyyMMdd");
            var log = api.QueryTradeLog(id, 0, today).Result;
            Assert.Equal(new[] { "新建交易 均线交易", "启动交易", "暂停交易" }, log.logArr.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Substring(20)));
            Assert.Equal("", api.QueryTradeLog(id, log.offset, today).Result.logArr);

            // The charts' result and statistics: today's point of a trade that runs no strategy.
            var result = api.QueryTradeResult(id, 0).Result;
            Assert.Equal(1, result.count);
            Assert.Equal(DateTime.Today, new DateTime(2022, 1, 1).AddMilliseconds(result.result.benchmark.time.Single().Value));
            Assert.Equal(0.0, api.QueryTradeStat(id, 0).Result.stat.alpha.value.Single().Value);

            // A start of a trade that the server does not keep is refused.
            Assert.NotEqual("1", api.StartTrade("no-such-trade").Status);
        }

        [Fact]
        public void TheRestartLogsTheCreditAccountInAndAddsTheTradeAgainOnItsStrategy()
        {
            var api = QuantSession.Api();
            // The quant start-up read the server's client configuration (the add dialog's rebuild option).
            Assert.True(QuantizationStatic.ClientConfig.EnableTradeRebuild);
            var strategy = Upload(api, "def initialize(context):\n    pass\n");
            var id = api.AddTrade("融资交易", null, strategy.id, "dev3", strategy.frequency, null, null, strategy.business_mode).Message;

            // OnReStarted of a credit trade: the credit login (refused without a password), the strategy of the
            // trade among the user's, its stop and deletion, and the trade added again on it.
            Assert.NotEqual(0, api.OtherLogin("10002", "", null, "创建策略").ErrorNo);
            Assert.Equal(0, api.OtherLogin("10002", "111111", null, "创建策略").ErrorNo);
            Assert.Contains(api.QueryStrategyInfos(QuantizationStatic.UserName).Result.custom_strategy_list, s => s.id == strategy.id);
            Assert.Equal(ApiStatus.Ok, api.StopTrade(id).Status);
            var deleted = api.DeleteTrade(id);
            Assert.Equal(0, deleted.ErrorNo);
            var again = api.AddTrade("融资交易", null, strategy.id, "dev3", strategy.frequency, null, null, strategy.business_mode, null,
                deleted.Result.is_rebuild, deleted.Result.rebuild_delete_persist, deleted.Result.rebuild_time);
            Assert.Equal(strategy.name, api.QueryTradeInfosEx(string.Empty).Result.trade_info.Single(t => t.id == again.Message).strategy.name);
        }

        [Fact]
        public void TheSettingsPagesRestartClosesTheResearchEnvironmentAndAClosedOneIsRefused()
        {
            var api = QuantSession.Api();
            // The restart button (OnRestart) closes the environment. Its open (OpenEnvironment) formats its hidden
            // path, a token with braces, which throws before anything is sent: the environment stays closed.
            Assert.Equal(0, api.CloseEnvironment().ErrorNo);
            Assert.NotEqual(0, api.CloseEnvironment().ErrorNo);
        }
    }
}
