using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.Menu;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's auto reverse-repo job (AutoReverserRepoService), one of the IService exports whose OnExecute
    // the shell's start runs before the quote monitor, the hot keys and InitLoginTask: on the shipped menu
    // (its Strategys module) and settings (under the names the settings page saves), and the page's
    // start message then reads what it saved.
    public class AutoReverseRepoServiceTests
    {
        private const string Repo = "AutoReverserRepoPlugin.";

        [Fact]
        public void TheJobStartsOnTheShippedFilesAndTheStartMessageReadsWhatThePageSaved()
        {
            Assert.Contains("Bribebex.PTrade.Stock.Advance.Models.AutoReverserRepoService", Exports.ByContract[typeof(IService).FullName]);
            var secu = LoginTests.LogIn();
            var global = PTradeCore.CoreGlobal.Global;
            var dates = secu.TradeData.ExchangeDateInfos;
            var service = TradeDataTests.Run(() =>
            {
                var job = new AutoReverserRepoService();
                job.OnExecute();
                // The shipped page's values: off, the one-day repo, no dates.
                Assert.False(job.IsSupportRepo);
                Assert.Equal((EntrustRepoEnum.BuyOneDay, MoneyTypeEnum.AppointDay), (job.RepoType, job.DefaultMoneyType));
                Assert.Empty(job.AddDateList);
                try
                {
                    // The page saves (SaveConfig) and publishes its switch; the job reads on a trading day
                    // (the counter's calendar, which the T2 stand-in does not answer: today's here).
                    secu.TradeData.ExchangeDateInfos = new List<ExchangeDateQryResponse> { new ExchangeDateQryResponse { InitDate = int.Parse(DateTime.Now.ToString("yyyyMMdd")) } };
                    SettingService.Save(Repo + "IsSetRepoTime", true.ToString());
                    SettingService.Save(Repo + "RepoType", EntrustRepoEnum.BuyTwoDay);
                    SettingService.Save(Repo + "IsRepoTiming", true.ToString());
                    SettingService.Save(Repo + "RepoTiming", "14:00:00");
                    SettingService.Save(Repo + "AddListInfo", ";2030-01-02");
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AutoReverserRepoMessage>>().Publish(new AutoReverserRepoMessage { IsStart = false });
                    return job;
                }
                finally
                {
                    secu.TradeData.ExchangeDateInfos = dates;
                    global.UserConfig.Modules.RemoveAll(m => m.Key.StartsWith(Repo));
                }
            });
            Assert.True(service.IsCheckedRepoType && service.IsRepoTime);
            Assert.Equal(EntrustRepoEnum.BuyTwoDay, service.RepoType);
            Assert.Equal(new TimeSpan(14, 0, 0), service.RepoTime.TimeOfDay);
            // The page's dates as the job compares them with the days an order locks the funds.
            Assert.Equal(new[] { "20300102" }, service.AddDateList);
        }

        // The job's orders. BuyReverseRepo does not run here: it makes ReverseRepoDetialViewModel, a WPF plug-in that Mono
        // cannot load. The test types the split it makes of 106789 enable (whole 100000s to 204001 when it pays at least
        // as much, the rest in 1000s to 1B0001), builds the orders as that model's CommitEntrust does (sells of prop "X",
        // one unit for each 100 lent; its PtEntrustSrc left out) and sends them as its one batch through the logged-in
        // user's BatchEntrust; the counter takes all (no error is its 委托成功).
        [Fact]
        public void TheJobsSplitIsSentAsOneBatchOfReverseReposThatTheCounterTakes()
        {
            var secu = LoginTests.LogIn();
            var repos = new[]
            {
                new ReverseRepoInfo { ExchangeType = "1", RepoCode = "204001", RepoName = "GC001", MPercent = 1.78, RepoBalance = 100000 },
                new ReverseRepoInfo { ExchangeType = "0", RepoCode = "1B0001", RepoName = "R-001", MPercent = 1.75, RepoBalance = 6000 }
            };
            var reply = TradeDataTests.Call(() => secu.BatchEntrust(repos.Select(info => new EntrustRequest(secu)
            {
                ExchangeType = info.ExchangeType, EntrustBs = '2', StockCode = info.RepoCode, StockName = info.RepoName,
                EntrustPrice = Math.Round(info.MPercent, 2), EntrustAmount = (int)(info.RepoBalance / 100), EntrustProp = "X"
            }).ToList()));
            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(0, reply.Response.FailNum);
        }
    }
}
