using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.Menu;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's algo tools (the algo bar, north-east, day-trade, algo trade, algo-trade T+0 and T+0 tools),
    // their scheme lists and order dialogs are WPF plug-ins, which Mono cannot make: what of their
    // opening, order and cancel runs without WPF, from the shipped settings, on the user logged in
    // with PTrade on (their requests cast the user's API to PTradeApi).
    public class AlgoToolSettingsTests
    {
        private static Global Global => PTradeCore.CoreGlobal.Global;

        // Each tool's group service reads the algo settings as it starts (InitAlgoConfigInfo; a missing
        // item ended the read there), the advised authorised share last; the lists and dialogs read
        // theirs as they open (GetItem(..).Value threw on a missing item). Out of H5 mode the scheme
        // entrust list shows its withdraw by its switch, and the T+0 order takes the counter's holdings.
        [Fact]
        public void TheAlgoToolsOpenPastEverySettingTheyRead()
        {
            var secu = LoginTests.LogInOnPTrade();
            var services = Run(secu, () => new[] { 202, 201, 175 }.Select(AlgoBarService.GetAlgoBarServiceInstance).Append(AlgoBarServiceHelper.Instance).ToList());

            Assert.All(services, s => Assert.Equal(1, s.AlgoConfigInfo.AuthBalancePercent));
            Assert.All(services, s => Assert.False(s.IsH5Mode));
            Assert.True(Read("ALGO_CANCEL_ENABLE"));
            var words = typeof(AlgoBarService).Assembly.GetType("Bribebex.PTrade.Stock.Advance.ViewModels.AlgoEntrustViewModel+Languages");
            var algoSwitch = (string)words.GetMethod("T", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { 31322 });
            // The open-set and recover/pause buttons, the integrated list's column, the T+0 and algo orders' switches: off.
            Assert.All(new[] { "DayBusinessAlgorithmSet", "0041", "IsUsePgHighSpeedExchange", "IsAdvanceAlgoNeedAuth", "<system-config-key>", "AlgoNewShareForbidden", "STOCK_ISSHOWEXCLUDE", algoSwitch },
                key => Assert.False(Read(key), key));
            var t0 = services.Last();
            Assert.False(Run(secu, () => TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo())).HasError);
            Assert.NotEmpty(secu.TradeData.GetPositionInfos(p => t0.AlgoConfigInfo.EnableStockType.Contains(p.StockType)));
        }

        // The ordinary and T+0 lists' build command opens the algo order (integration off), the
        // north-east list's the north-east order, each by the name it asks for; the algo order's batch
        // goes out through the tool's service, whose reply handler counts what the counter numbered.
        [Fact]
        public void TheAlgoOrderGoesOutThroughTheToolsServiceAndTheCounterNumbersIt()
        {
            var secu = LoginTests.LogInOnPTrade();
            var reply = Run(secu, () =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(202);
                Assert.False(service.AlgoConfigInfo.IsAlgoIntegration);
                var request = new SchemeOrderRequest(secu)
                {
                    ExchangeType = service.ExchangeType, StrategyId = 3, StrategyParams = new Dictionary<string, string>(),
                    SchemeStocks = new List<AlgoSchemeStock> { new AlgoSchemeStock { ReportCode = "600000", MarketNo = "1", EntrustDirection = "1", InsAmount = 300 } },
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu)
                };
                return TradeDataTests.Answer(service.BatchSchemeOrder(new List<SchemeOrderRequest> { request }));
            });

            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Advance.ViewModels.AlgoEntrustViewModel" }, Exports.ByContract["AlgoQueryScheme"]);
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Advance.ViewModels.AlgoEntrustNorthEastViewModel" }, Exports.ByContract["NortheastAlgoQueryScheme"]);
            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(1, reply.Response.SuccessNum);
            Assert.True(Assert.Single(reply.Response.SchemeResponses).SchemeCode > 0);
        }

        private static bool Read(string key) => Global.SystemConfig.GetItem(key).Value.CastTo(false);

        private static T Run<T>(SecuUser secu, System.Func<T> job) => TradeDataTests.Run(() =>
        {
            var before = Global.SecuUser;
            Global.SecuUser = secu;
            try
            {
                return job();
            }
            finally
            {
                Global.SecuUser = before;
            }
        });
    }
}
