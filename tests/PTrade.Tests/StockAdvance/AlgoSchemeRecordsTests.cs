using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // What the algo tools list of a scheme the counter keeps: its algo orders (the entrust list, whose
    // withdraw AlgoQuerySchemeEntrustViewModel sends for the rows checked), and the history
    // (AlgoT0QueryStrategyStatisticsViewModel's queries) of the schemes made within the dates asked.
    public class AlgoSchemeRecordsTests
    {
        [Fact]
        public void AnOpenAlgoOrderIsListedAndWithdrawn()
        {
            Run((service, secu, code) =>
            {
                TradeDataTests.Answer(service.RefreshSchemeInfos());
                service.CurrSchemeInfo = service.SchemeInfos.Single(s => s.SchemeCode == code);
                service.CurrSchemeInsInfo = null;
                // Choosing the scheme also refreshes its lists in the background (LoadSchemeUser), whose
                // answer for an earlier choice is dropped: the list is asked again until it is this one's.
                QueryAlgoEntrustResponse Entrust()
                {
                    Assert.True(SpinWait.SpinUntil(() => !TradeDataTests.Answer(service.RefreshSchemeEntrustInfos()).HasError && service.SchemeEntrustInfos.Any() && service.SchemeEntrustInfos.All(e => e.SchemeCode == code), 20000));
                    return service.SchemeEntrustInfos.Single(e => e.StockCode == "600000");
                }

                var entrust = Entrust();
                Assert.Equal('2', entrust.EntrustStatus);
                var withdraw = TradeDataTests.Answer(secu.Api.AlgoEntrustWithdraw(new AlgoEntrustWithdrawRequest(secu)
                {
                    AlgoEntrustWithdrawInfos = new List<AlgoEntrustWithdrawInfo>
                    {
                        new AlgoEntrustWithdrawInfo { AlgoOrdid = entrust.AlgoOrdid, SchemeId = entrust.SchemeId, SchemeInsSerialNo = entrust.SchemeInsSerialNo, OriginAlgoOrdid = entrust.OriginAlgoOrdid }
                    }
                }));
                Assert.False(withdraw.HasError, withdraw.ErrorInfo);
                // A background refresh begun before the withdraw may still set the list it read then.
                Assert.True(SpinWait.SpinUntil(() => Entrust().EntrustStatus == '5', 20000), "the withdrawn order is not listed withdrawn");
            });
        }

        [Fact]
        public void TheHistoryListsTheSchemeAndItsStocksWithinTheDatesAsked()
        {
            Run((service, secu, code) =>
            {
                int today = TradeDataTests.Today;
                int yesterday = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
                Wait(service.RefreshHisSchemeInfos(today, today, code.ToString()));
                Wait(service.RefreshHisStrategySchemeDetail(today, today, code.ToString(), ""));

                var scheme = Assert.Single(service.HisSchemeInfos);
                Assert.Equal((code.ToString(), 701, today), (scheme.SchemeCode, scheme.StrategyId, scheme.CreateDate));
                Assert.Equal(new[] { (code.ToString(), "600000", 300.0), (code.ToString(), "000001", 200.0) }, service.HisSchemeDetailInfos.Select(d => (d.SchemeCode, d.ReportCode, d.InsAmount)));

                Wait(service.RefreshHisSchemeInfos(20000101, yesterday, code.ToString()));
                Wait(service.RefreshHisStrategySchemeDetail(20000101, yesterday, code.ToString(), ""));
                Assert.Empty(service.HisSchemeInfos);
                Assert.Empty(service.HisSchemeDetailInfos);
            });
        }

        private static void Wait(System.Threading.Tasks.Task task) => Assert.True(task.Wait(20000), "no answer");

        /// <summary>Runs a job on the algo tool's service of the logged-in PTrade user, with a scheme
        /// ordered through it (its code).</summary>
        internal static void Run(Action<AlgoBarService, SecuUser, long> job)
        {
            var secu = LoginTests.LogInOnPTrade();
            AlgoToolSettingsTests.Run(secu, () =>
            {
                var service = AlgoBarService.GetAlgoBarServiceInstance(202);
                job(service, secu, AlgoSchemeListTests.Order(service, secu));
                return 0;
            });
        }
    }
}
