using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The algo tools' scheme list (the group service's QuerySchemeList and AlgoDetailInfoQuery) shows
    // the schemes the counter keeps for the account, each with its stocks and status; the list's force
    // cancel (as AlgoQuerySchemeViewModel sends it) ends a running scheme; its pause and recover, and
    // the detail list's cancel, change the listed scheme.
    public class AlgoSchemeListTests
    {
        [Fact]
        public void AnOrderedSchemeIsListedWithItsStocksAndAForceCancelEndsIt()
        {
            var secu = LoginTests.LogInOnPTrade();
            AlgoToolSettingsTests.Run(secu, () =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(202);
                long code = Order(service, secu);

                Assert.False(TradeDataTests.Answer(service.RefreshSchemeInfos()).HasError);
                var scheme = Assert.Single(service.SchemeInfos, s => s.SchemeCode == code);
                Assert.Equal('1', scheme.SchemeStatus);
                Assert.Equal(701, scheme.StrategyId);
                service.CurrSchemeInfo = scheme;
                Assert.False(TradeDataTests.Answer(service.AlgoDetailInfoQuery()).HasError);
                Assert.Equal(new[] { "600000", "000001" }, service.SchemeDetailInfos.Select(d => d.ReportCode));

                var cancel = TradeDataTests.Answer(secu.Api.SchemeForceCancel(new SchemeForceCancelRequest(secu)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu), ExchangeType = service.ExchangeType,
                    SchemeCodes = new List<long> { code }, AutoDropFlag = '0', SchemeStopFlag = '1', SchemeBatchNo = code
                }));

                Assert.False(cancel.HasError, cancel.ErrorInfo);
                Assert.Equal(0, cancel.Result.Single(r => r.SchemeCode == code.ToString()).ErrorNo);
                TradeDataTests.Answer(service.RefreshSchemeInfos());
                Assert.Equal('4', service.SchemeInfos.Single(s => s.SchemeCode == code).SchemeStatus);
                service.CurrSchemeInfo = service.SchemeInfos.Single(s => s.SchemeCode == code);
                TradeDataTests.Answer(service.AlgoDetailInfoQuery());
                Assert.All(service.SchemeDetailInfos, d => Assert.Equal('6', d.AlgoStatus));
                return 0;
            });
        }

        [Fact]
        public void APauseAndRecoverAndADetailCancelAsTheScreensSendThemChangeTheListedScheme()
        {
            var secu = LoginTests.LogInOnPTrade();
            AlgoToolSettingsTests.Run(secu, () =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(202);
                Order(service, secu);
                long code = Order(service, secu);
                // As AlgoBarService's query of one scheme asks it.
                var one = TradeDataTests.Answer(secu.Api.QuerySchemeInfos(new QuerySchemeInfoRequest(secu)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu), ExchangeType = service.ExchangeType, SchemeCode = code
                }));
                Assert.Equal(code, Assert.Single(one.Result).SchemeCode);
                // As AlgoSchemeViewModel's pause and recover send them.
                Reply<SchemeRecoverOrPauseResponse> Operate(long scheme, char type) => TradeDataTests.Answer(secu.Api.SchemeRecoverOrPause(new SchemeRecoverOrPauseRequest(secu)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu), ExchangeType = service.ExchangeType,
                    SchemeCodes = new List<long> { scheme }, SchemeOperateType = type
                }));
                char StopFlag()
                {
                    TradeDataTests.Answer(service.RefreshSchemeInfos());
                    return service.SchemeInfos.Single(s => s.SchemeCode == code).SchemeStopFlag;
                }

                var pause = Operate(code, '2');
                Assert.False(pause.HasError, pause.ErrorInfo);
                Assert.Equal('1', StopFlag());
                var recover = Operate(code, '1');
                Assert.False(recover.HasError, recover.ErrorInfo);
                Assert.Equal('0', StopFlag());

                // As AlgoQuerySchemeDetailViewModel's cancel of a scheme's stocks sends it.
                service.CurrSchemeInfo = service.SchemeInfos.Single(s => s.SchemeCode == code);
                TradeDataTests.Answer(service.AlgoDetailInfoQuery());
                var info = service.SchemeDetailInfos.Single(d => d.ReportCode == "600000");
                var cancel = TradeDataTests.Answer(((PTradeApi)secu.Api).SchemeDetailCancelH5(new SchemeDetailCancelRequest(secu)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu), ExchangeType = service.ExchangeType,
                    SchemeDetailCancelObjs = new List<SchemeDetailCancelObj> { new SchemeDetailCancelObj { MarketNo = info.MarketNo.FirstOrDefault(), SchemeBatchNo = service.CurrSchemeInfo.SchemeCode, StockCode = info.ReportCode } }
                }));

                Assert.False(cancel.HasError, cancel.ErrorInfo);
                TradeDataTests.Answer(service.AlgoDetailInfoQuery());
                Assert.Equal(new[] { '6', '1' }, service.SchemeDetailInfos.Select(d => d.AlgoStatus));
                return 0;
            });
        }

        // The scheme list's modify (AlgoQuerySchemeViewModel's, which opens AlgoEntrustViewModel, a WPF dialog) finds
        // the listed scheme's strategy under its provider and the parameters it was ordered with, and the dialog's
        // send of the change names that scheme, which the list then shows with the stocks and parameters sent.
        [Fact]
        public void AListedSchemeIsEditedUnderItsProviderWithItsParameters()
        {
            AlgoSchemeRecordsTests.Run((service, secu, code) =>
            {
                TradeDataTests.Answer(service.RefreshSchemeInfos());
                var scheme = service.SchemeInfos.Single(s => s.SchemeCode == code);
                Assert.Equal((7, "<MaxRatio>20</MaxRatio>"), (scheme.StrategyProviderId, scheme.AlgostrategyParams.Trim()));

                // As AlgoEntrustViewModel's SchemeUpdate sends it.
                var update = TradeDataTests.Answer(((PTradeApi)secu.Api).SchemeUpdate(new SchemeUpdateRequest(secu)
                {
                    ExchangeType = service.ExchangeType, SchemeCode = scheme.SchemeCode, OriginNo = scheme.OriginNo, StrategyId = scheme.StrategyId,
                    StrategyParams = new Dictionary<string, string> { ["MaxRatio"] = "30" },
                    SchemeStocks = new List<AlgoSchemeStock> { new AlgoSchemeStock { ReportCode = "600000", MarketNo = "1", EntrustDirection = "1", StockTargetType = '2', InsAmount = 500, InsPrice = 10.4, BusinClass = '1' } },
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu)
                }));
                Assert.False(update.HasError, update.ErrorInfo);
                Assert.Equal(code, Assert.Single(update.Response.OperationErrorInfoOBJ).SchemeId);
                TradeDataTests.Answer(service.RefreshSchemeInfos());
                service.CurrSchemeInfo = service.SchemeInfos.Single(s => s.SchemeCode == code);
                Assert.Equal(("<MaxRatio>30</MaxRatio>", 1), (service.CurrSchemeInfo.AlgostrategyParams.Trim(), service.CurrSchemeInfo.UpdateItemId));
                TradeDataTests.Answer(service.AlgoDetailInfoQuery());
                var stock = Assert.Single(service.SchemeDetailInfos);
                Assert.Equal(("600000", 500d, 10.4), (stock.ReportCode, stock.InsAmount, stock.InsPrice));
            });
        }

        // The list's select-all and its cancel take the schemes that are waiting, running or paused
        // (status 1 to 3); a checked scheme that has ended is unchecked.
        [Fact]
        public void OnlyAWaitingRunningOrPausedSchemeCanBeCancelled()
        {
            var ended = new QuerySchemeInfoResponse { SchemeStatus = '4', IsChecked = true };

            Assert.All("123", s => Assert.True(new QuerySchemeInfoResponse { SchemeStatus = s, IsChecked = true }.CanCancel));
            Assert.False(ended.CanCancel);
            Assert.False(ended.IsChecked);
        }

        /// <summary>A scheme of two stocks ordered through the algo tool's service, with a parameter; its code.</summary>
        internal static long Order(AlgoBarService service, SecuUser secu)
        {
            var order = new SchemeOrderRequest(secu)
            {
                ExchangeType = service.ExchangeType, StrategyId = 701, StrategyParams = new Dictionary<string, string> { ["MaxRatio"] = "20" },
                SchemeStocks = new List<AlgoSchemeStock>
                {
                    new AlgoSchemeStock { ReportCode = "600000", MarketNo = "1", EntrustDirection = "1", InsAmount = 300 },
                    new AlgoSchemeStock { ReportCode = "000001", MarketNo = "2", EntrustDirection = "2", InsAmount = 200 }
                },
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(service.ToolMenuId, secu)
            };
            return Assert.Single(TradeDataTests.Answer(service.BatchSchemeOrder(new List<SchemeOrderRequest> { order })).Response.SchemeResponses).SchemeCode;
        }
    }
}
