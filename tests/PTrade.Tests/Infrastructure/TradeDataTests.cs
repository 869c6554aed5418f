using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using T2Sdk;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // The securities user sends its orders, and each business's trade data runs its queries, through
    // its trade API (PTradeApi, OptionPTradeApi, FutuUFTApi) on the program's shared T2 connection,
    // which these tests point at the T2 stand-in server.
    public class TradeDataTests
    {
        private static T2StandInServer server;
        internal static readonly IEventAggregator events = new EventAggregator();

        /// <summary>
        /// The T2 stand-in with its shipped data file, on the port of the shipped trade group (started
        /// once), with the program's shared T2 connection pointed at it as the login does.
        /// </summary>
        internal static T2StandInServer Connect()
        {
            if (server == null || !UcfContext.T2.Connected || UcfContext.T2.ServerAddress != server.Address)
            {
                PTradeCore.CoreGlobal.Run(() =>
                {
                    var group = SettingService.ReadCurrentTradeGroup();
                    // Another test run on this machine may hold the shipped port for a while: wait for it.
                    for (int tries = 0; server == null; tries++)
                    {
                        try { server = new T2StandInServer(int.Parse(group.Items.Single().GetAttribute("port"))).Start(); }
                        catch (System.Net.Sockets.SocketException) when (tries < 180) { System.Threading.Thread.Sleep(1000); }
                    }
                    return LoginHelper.CreateConnect(group, UcfContext.T2, false);
                });
            }
            return server;
        }

        internal static T Run<T>(Func<T> job)
        {
            Connect();
            var global = PTradeCore.CoreGlobal.Global;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : null;
            try
            {
                return job();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        /// <summary>An account that no test orders on: the counter answers its queries with no rows.</summary>
        internal const string EmptyAccount = "100009";

        private static SecuUser NewUser(NodeType nodeType, string fundAccount = "100001") =>
            new SecuUser { FundAccount = fundAccount, NodeType = nodeType, QueryRequestNum = 50, Api = new PTradeApi() };

        internal static T Answer<T>(System.Threading.Tasks.Task<T> task)
        {
            Assert.True(task.Wait(20000), "no answer");
            return task.Result;
        }

        /// <summary>Makes a call of the trade API inside <see cref="Run"/> and waits for its answer.</summary>
        internal static T Call<T>(Func<System.Threading.Tasks.Task<T>> call) => Run(() => Answer(call()));

        /// <summary>Waits for a reply that must be no error.</summary>
        internal static T Ok<T>(System.Threading.Tasks.Task<T> task) where T : Reply
        {
            var reply = Answer(task);
            Assert.False(reply.HasError, reply.ErrorInfo);
            return reply;
        }

        /// <summary>Today's date as the counter's date fields take it (yyyyMMdd).</summary>
        internal static int Today => int.Parse(DateTime.Now.ToString("yyyyMMdd"));

        // A query of a user's trade data that joins the user's own refresh (running the same query in
        // the background) gets back only that query's error state (QueryService), before the refresh
        // has filled the rows: it is asked again until it runs itself.
        internal static T Query<T>(Func<System.Threading.Tasks.Task<T>> query) where T : Reply
        {
            for (int i = 0; ; i++)
            {
                var reply = Answer(query());
                if (reply.GetType() != typeof(Reply) || reply.HasError || i == 10) return reply;
            }
        }

        /// <summary>Puts funds in an account of the stand-in's book (a test's own account links no bank to transfer them from).</summary>
        internal static void Fund(string fundAccount, double amount)
        {
            var counter = Connect().Counter;
            lock (counter) counter.Account(fundAccount).Balance += amount;
        }

        [Fact]
        public void ABatchOfOrdersIsCountedFromTheEntrustAnswers()
        {
            var reply = Run(() =>
            {
                // The stand-in's account 10001, which holds 000001 and funds.
                var user = NewUser(NodeType.UF20, "10001");
                var requests = new List<EntrustRequest>
                {
                    new EntrustRequest(user) { StockAccount = "A100001", ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 12.5, EntrustBs = EntrustBs.Buy },
                    new EntrustRequest(user) { StockAccount = "0100001", ExchangeType = "2", StockCode = "000001", EntrustAmount = 200, EntrustPrice = 9.8, EntrustBs = EntrustBs.Sell }
                };
                return Answer(user.BatchEntrust(requests));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(2, reply.Response.SuccessNum);
            Assert.Equal(0, reply.Response.FailNum);
            Assert.All(reply.Response.Responses, r => Assert.False(string.IsNullOrEmpty(r.EntrustNo)));
        }

        [Fact]
        public void AnEmptyEntrustQueryClearsTheCachedOrders()
        {
            var data = Run(() =>
            {
                var tradeData = new SecuTradeData(NewUser(NodeType.UF20, EmptyAccount));
                tradeData.EntrustDictionary["7"] = new EntrustQryResponse();
                tradeData.HKEntrustDictionary["8"] = new EntrustQryResponse();
                var reply = Query(() => tradeData.QueryEntrustInfo());
                Assert.False(reply.HasError, reply.ErrorInfo);
                return tradeData;
            });

            Assert.Empty(data.EntrustDictionary);
            Assert.Empty(data.HKEntrustDictionary);
        }

        [Fact]
        public void AnEmptyOptionEntrustQueryClearsTheCachedOrders()
        {
            var data = Run(() =>
            {
                var user = new OptionUser { FundAccount = EmptyAccount, NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new OptionPTradeApi(UcfContext.T2) };
                var tradeData = new OptionTradeData(user);
                tradeData.EntrustDictionary["7"] = new OptionQryEntrustResponse();
                var reply = Query(() => tradeData.QueryEntrustInfos());
                Assert.False(reply.HasError, reply.ErrorInfo);
                return tradeData;
            });

            Assert.Empty(data.EntrustDictionary);
        }

        [Fact]
        public void AFuturesEntrustQueryReplacesTheOrderList()
        {
            var data = Run(() =>
            {
                var user = new FutuUser { FundAccount = EmptyAccount, QueryRequestNum = 50, Api = new FutuUFTApi(UcfContext.T2) };
                var tradeData = new FutuUFTTradeData(user);
                tradeData.EntrustInfos.Add(new FutuQryEntrustResponse());
                var reply = Query(() => tradeData.QueryEntrustInfo());
                Assert.False(reply.HasError, reply.ErrorInfo);
                return tradeData;
            });

            Assert.Empty(data.EntrustInfos);
        }

        private sealed class CountedQuery : QueryService
        {
            public int Runs;
            public readonly System.Threading.Tasks.TaskCompletionSource<bool> Gate = new System.Threading.Tasks.TaskCompletionSource<bool>();

            public CountedQuery() : base(null) { }

            protected override Func<System.Threading.Tasks.Task<Reply>> AsyncQuery => async () =>
            {
                System.Threading.Interlocked.Increment(ref Runs);
                await Gate.Task;
                return new Reply();
            };
        }

        [Fact]
        public void CallsThatOverlapARunningQueryCauseOnlyOneMoreQuery()
        {
            var query = new CountedQuery();
            var first = query.Query();
            var second = query.Query(false);
            var third = query.Query(false);

            Assert.True(second.IsCompleted && third.IsCompleted);
            query.Gate.SetResult(true);
            Assert.False(Answer(first).HasError);
            Assert.Equal(2, query.Runs);
        }

        [Fact]
        public void ANotificationCarriesTheKindItIsPublishedWith()
        {
            var kinds = new List<NotificationType>();
            Action<NotifyMessage> shown = m => { if ("登录提示".Equals(m.Message)) lock (kinds) kinds.Add(m.NotificationType); };
            var hub = events.GetEvent<PubSubEvent<NotifyMessage>>();
            hub.Subscribe(shown);
            try
            {
                Run(() => { Notification.ReturnInfo("登录提示", NotificationType.LoginNotice); return 0; });
            }
            finally
            {
                hub.Unsubscribe(shown);
            }
            Assert.Equal(NotificationType.LoginNotice, Assert.Single(kinds));
        }
    }
}
