using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.BorrowSecuChannel
{
    // The borrowing channel's screens share IntentionSecuChannelService.Instance: its Init makes the
    // channel's API and its Refresh* queries fill the lists they show. Without the "IsIPTS" setting
    // the channel runs on the program's shared T2 connection, pointed here at the T2 stand-in.
    public class IntentionSecuChannelServiceTests
    {
        private static T Run<T>(Func<T> job)
        {
            Infrastructure.TradeDataTests.Connect();
            return PTradeCore.CoreGlobal.Run(job);
        }

        /// <summary>Runs work on the channel of the logged-in credit account, as its screens find it: its API
        /// made anew by its Init, which must answer no error.</summary>
        internal static T Initialised<T>(Func<IntentionSecuChannelService, T> job)
        {
            Login.LoginTests.CreditLogIn();
            var service = IntentionSecuChannelService.Instance;
            return Run(() =>
            {
                service.Api = null;
                var init = service.Init().Result;
                Assert.False(init.HasError, init.ErrorInfo);
                return job(service);
            });
        }

        // BorrowSecuChannelViewModel as it opens (SyncTime and its refreshes): the code list names the codes
        // the channel lends (the stand-in's intention lines), the rates their standards of each side, the
        // exchange rate the standards' bounds, the summaries what the credit account may borrow and lend
        // of each, with its declarable amounts, and the lendable codes each standard.
        [Fact]
        public void AfterInitTheOpeningRefreshesListTheCodesTheChannelLends()
        {
            var service = IntentionSecuChannelService.Instance;
            var replies = Initialised(_ => new[] { service.RefreshIntentionCodeInfos().Result, service.RefreshIntentionCodeRateInfos().Result, service.RefreshIntentionExchangeRateInfos().Result,
                service.RefreshIntentionCodeSummaryInfos().Result, service.RefreshIntentionLendCodeInfos().Result });

            Assert.All(replies, r => Assert.False(r.HasError, r.ErrorInfo));
            Assert.Equal(new[] { "000001", "600000" }, service.IntentionCodeInfos.Select(i => i.StockCode).OrderBy(c => c));
            Assert.Contains(service.IntentionCodeRateInfos, i => (i.StockCode, i.OrderSide, i.EntrustTerm, i.EntrustRate) == ("600000", 401, 91, 4.5));
            Assert.Equal((28, 91), (service.IntentionExchangeRateInfos.Single().DownTerm, service.IntentionExchangeRateInfos.Single().UpTerm));
            var summary = service.IntentionCodeSummaryInfos.Single(i => i.StockCode == "600000");
            Assert.True(summary.LendEnableAmount > 0);
            Assert.Contains(summary.IntentionTargetSummaryInfos, i => i.OrderSide == 402 && i.EnableAmount == summary.LendEnableAmount);
            Assert.Equal(3, service.IntentionLendCodeInfos.Count);
        }

        // The channel trades for the logged-in credit account (10002 at the stand-in), as the
        // intention order panel builds its order.
        [Fact]
        public void ABorrowingIntentionOfTheCreditAccountGetsItsNumber()
        {
            var reply = Initialised(service => service.Api.IntentionEntrust(new IntentionEntrustRequest(service.User)
            {
                StockCode = "600000", ExchangeType = "1", TradeType = '1', OrderSide = 401, EntrustAmount = 1000, EntrustTerm = 14, EntrustRate = 3.5
            }).Result);

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Matches("^[0-9]+$", reply.Response.OrderId);
        }

        // Two intentions of the credit account, and one of no amount (refused): the screens' query
        // (RefreshIntentionEntrustInfos, for each holder account) lists the two, and the query screen's
        // cancel (QueryIntentionEntrustViewModel's, for the row chosen) cancels one, which the query
        // then shows cancelled.
        [Fact]
        public void TheIntentionsOfTheCreditAccountAreListedAndOneIsCancelled()
        {
            var service = IntentionSecuChannelService.Instance;
            var code = "600000";
            Reply<IntentionEntrustResponse> Entrust(int amount) => service.Api.IntentionEntrust(new IntentionEntrustRequest(service.User)
            {
                StockCode = code, ExchangeType = "1", TradeType = '1', OrderSide = 401, EntrustAmount = amount, EntrustTerm = 14, EntrustRate = 3.5
            }).Result;
            Initialised(_ =>
            {
                string first = Entrust(1000).Response.OrderId, second = Entrust(2000).Response.OrderId;
                Assert.True(Entrust(0).HasError);
                Assert.False(service.RefreshIntentionEntrustInfos().Result.HasError);
                Assert.Equal(new[] { 1000, 2000 }, service.IntentionEntrustInfos.Where(i => i.OrderId == first || i.OrderId == second).Select(i => i.EntrustAmount));

                var row = service.IntentionEntrustInfos.Single(i => i.OrderId == first);
                var cancel = service.Withdraw(row.StockAccount, row.OrderId).Result;
                Assert.False(cancel.HasError, cancel.ErrorInfo);
                Assert.Equal(first, cancel.Response.OrderId);
                service.RefreshIntentionEntrustInfos().Wait();
                Assert.Equal('6', service.IntentionEntrustInfos.Single(i => i.OrderId == first).OrderStatus);
                return 0;
            });
        }

        [Fact]
        public void AChannelThatCannotConnectMakesEachRefreshAnswerItsErrorWithoutSending()
        {
            var service = IntentionSecuChannelService.Instance;
            var settings = PTradeCore.CoreGlobal.Global.UserConfig;
            settings.SetItem("IsIPTS", true);
            try
            {
                var (init, reply) = Run(() =>
                {
                    service.Api = null;
                    // The first try builds the channel's own connection, which has no server to reach; its
                    // error dialog cannot show under Mono, so that call ends in an exception instead.
                    try { service.Init().Wait(); } catch (AggregateException) { }
                    var failed = service.Init().Result;
                    return (failed, service.RefreshIntentionCodeInfos().Result);
                });

                Assert.True(init.HasError);
                Assert.Null(service.Api);
                Assert.Equal(-1, reply.ErrorNo);
                Assert.Equal(init.ErrorInfo, reply.ErrorInfo);
            }
            finally
            {
                settings.Modules.RemoveAll(m => m.Key == "IsIPTS");
            }
        }
    }
}
