using System;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.PTrade.Quantization.HttpRequest;
using ICSharpCode.SharpZipLib.Zip;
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

        /// <summary>A trade added as the add dialog sends it (AddTrade, "S" and the id under message) on an uploaded strategy: its id.</summary>
        private static string Add(IHttpRequestApi api, string name)
        {
            var strategy = Upload(api, "def initialize(context):\n    pass\n");
            var added = api.AddTrade(name, null, strategy.id, strategy.business_type, strategy.frequency, null, null, strategy.business_mode, null, "0", "0", "12:00:00");
            Assert.Equal("S", added.Status);
            return added.Message;
        }

        /// <summary>The trade as the refresh (OnRefresh) lists it.</summary>
        private static QuantizationTradeInfo Listed(IHttpRequestApi api, string id) => api.QueryTradeInfosEx(string.Empty).Result.trade_info.Single(t => t.id == id);

        [Fact]
        public void ATradeAddedFromTheToolsDialogIsListedUnderItsShippedNames()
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
            var listed = api.QueryTradeInfosEx(string.Empty).Result.trade_info.Last(t => t.name == "均线交易");
            Assert.Contains(config.GetItem("ciTradeFrequency").Items, i => i.Key == listed.frequency);
            Assert.Contains(config.GetItem("ciTradeBusinessType" + QuantizationStatic.AccountType).Items, i => i.Value == listed.business_type);
        }

        // The row's start button (OnStarted): "1" refreshes the list at once, which lists the trade running (status 0)
        // with its strategy, whose code the selection reads.
        [Fact]
        public void AStartedTradeIsListedRunningWithItsStrategysCode()
        {
            var api = QuantSession.Api();
            var id = Add(api, "启动交易");
            Assert.Equal("1", api.StartTrade(id).Status);
            Assert.Equal(0, Listed(api, id).status);
            Assert.Equal("def initialize(context):\n    pass\n", api.QueryTradeStrategyByTradeId(id).Result.content);
        }

        // The pause button (OnPaused): "1", listed paused (4).
        [Fact]
        public void APausedTradeIsListedPaused()
        {
            var api = QuantSession.Api();
            var id = Add(api, "暂停交易");
            Assert.Equal("1", api.PauseTrade(id).Status);
            Assert.Equal(4, Listed(api, id).status);
        }

        // The row's stop (OnSingleStop): "1", which refreshes the list, which lists the trade stopped (3).
        [Fact]
        public void AStoppedTradeIsListedStopped()
        {
            var api = QuantSession.Api();
            var id = Add(api, "停止交易");
            Assert.Equal("1", api.StopTrade(id).Status);
            Assert.Equal(3, Listed(api, id).status);
        }

        // The log page (CheckLogData): today's lines, the trade's added under its name.
        [Fact]
        public void TheLogPageReadsTodaysLog()
        {
            var api = QuantSession.Api();
            var id = Add(api, "日志交易");
            Assert.EndsWith(" 新建交易 日志交易\n", api.QueryTradeLog(id, 0, DateTime.Today.ToString("yyyyMMdd")).Result.logArr);
        }

        // In its zip mode (IsZipLogModel, as shipped) the log page reads another day, and the log export each day,
        // through QueryHistoryTradeLog (CheckHistoryLogData, BatchExportQuantizationLog): a zip archive, whose file
        // it unpacks and reads; yesterday's of a trade added today has no lines, and today's its added line.
        [Fact]
        public void TheLogPageUnpacksAnotherDaysLog()
        {
            var api = QuantSession.Api();
            Assert.True(QuantizationStatic.IsZipLogModel);
            var id = Add(api, "历史日志交易");
            string Unpacked(DateTime day)
            {
                var zip = api.QueryHistoryTradeLog(id, day.ToString("yyyyMMdd"), out int status);
                Assert.Equal(0, status);
                using (var files = new ZipInputStream(new MemoryStream(zip)))
                {
                    Assert.NotNull(files.GetNextEntry());
                    return new StreamReader(files, Encoding.UTF8).ReadToEnd();
                }
            }

            Assert.Equal("", Unpacked(DateTime.Today.AddDays(-1)));
            Assert.EndsWith(" 新建交易 历史日志交易\n", Unpacked(DateTime.Today));
        }

        // The charts' result and statistics of a trade added today: one point each, in every series they read.
        [Fact]
        public void TheChartsReadTheTradesResultAndStatistics()
        {
            var api = QuantSession.Api();
            var id = Add(api, "图表交易");
            var (result, stat) = (api.QueryTradeResult(id, 0).Result, api.QueryTradeStat(id, 0).Result);
            Assert.Equal((1, 1, 1, 1, 1), (result.count, result.result.benchmark.time.Length, result.result.overallReturn.value.Length, stat.count, stat.stat.alpha.time.Length));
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
            Assert.Equal("1", api.StopTrade(id).Status);
            var deleted = api.DeleteTrade(id);
            Assert.Equal(0, deleted.ErrorNo);
            var again = api.AddTrade("融资交易", null, strategy.id, "dev3", strategy.frequency, null, null, strategy.business_mode, null,
                deleted.Result.is_rebuild, deleted.Result.rebuild_delete_persist, deleted.Result.rebuild_time);
            Assert.Equal(strategy.name, api.QueryTradeInfosEx(string.Empty).Result.trade_info.Single(t => t.id == again.Message).strategy.name);
        }

        [Fact]
        public void TheSettingsPagesRestartClosesTheResearchEnvironment()
        {
            var api = QuantSession.Api();
            // The restart button (OnRestart) closes the environment. Its open (OpenEnvironment) formats its hidden
            // path, a token with braces, which throws before anything is sent: the environment stays closed.
            Assert.Equal(0, api.CloseEnvironment().ErrorNo);
        }
    }
}
