using System.IO;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // FutuUFTApi on its own T2 connection, as LoginHelper makes it, pointed at the T2 stand-in
    // server: futures orders and queries go out packed by the API's own code.
    public class FutuUFTApiTests
    {
        private static T2StandInServer server;

        private static T2DataHandler Handler()
        {
            if (server == null)
            {
                server = new T2StandInServer().Start();
            }
            var handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = server.Address;
            return handler;
        }

        [Fact]
        public void AFuturesOrderIsAcceptedAndRaisedToTheOrderSubscribersAtOnce()
        {
            var handler = Handler();
            handler.Connect(5000);
            var api = new FutuUFTApi(handler);
            FutuQryEntrustResponse raised = null;
            api.EntrustReturn += order => raised = order;
            var request = new FutuEntrustRequest(null)
            {
                FundAccount = "800001", ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1',
                FuturesDirection = '1', HedgeType = '0', EntrustAmount = 2, EntrustPrice = 3800.2, OrderRef = "7"
            };

            var entrust = api.Entrust(request);

            Assert.True(entrust.Wait(10000), "the order did not end");
            Assert.False(entrust.Result.HasError, entrust.Result.ErrorInfo);
            // The order-status subscribers see the new order from the request before any push.
            Assert.NotNull(raised);
            Assert.True(raised.HSFlag);
            Assert.Equal("IF2512", raised.ContractCode);
            Assert.Equal(2, raised.EntrustAmount);
            Assert.Equal(3800.2, raised.EntrustPrice, 4);
            Assert.Equal('1', raised.FuturesDirection);
            Assert.Equal("7", raised.OrderRef);
        }

        // The baskets send futures rows under request ids (EntrustAsync, WithdrawAsync) through the
        // futures account that LoginHelper.FutuLogin logs in, and find each row's number on the
        // order raised with its request id, and a refusal under it: a buy at the contract's last
        // price fills at the stand-in, so its cancel is refused.
        [Fact]
        public void ABasketsFuturesOrderIsRaisedWithItsRequestIdAndARefusedCancelComesBackUnderIt()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var api = (FutuUFTApi)futures.Api;
            int order = RequestId.New(), cancel = RequestId.New();
            var raised = new System.Threading.Tasks.TaskCompletionSource<FutuQryEntrustResponse>();
            FutuEntrustReturnEventHandler seen = entrust => { if (entrust.RequestId == order) raised.TrySetResult(entrust); };
            var refused = new System.Threading.Tasks.TaskCompletionSource<int>();
            OnErrorResponse onError = (code, info, functionNo, requestId) => { if (requestId == cancel) refused.TrySetResult(functionNo); };
            api.EntrustReturn += seen;
            UfxCallback.OnErrorResponse += onError;
            try
            {
                Infrastructure.TradeDataTests.Run(() => api.EntrustAsync(new FutuEntrustRequest(futures)
                {
                    ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', HedgeType = '0', EntrustAmount = 2, EntrustPrice = 3800.2
                }, order));
                Assert.True(raised.Task.Wait(10000), "the order was not raised");
                Assert.Matches("^[0-9]+$", raised.Task.Result.EntrustNo);
                Assert.Equal("10004", raised.Task.Result.FundAccount);

                Assert.Equal(cancel, Infrastructure.TradeDataTests.Run(() => api.WithdrawAsync(new FutuWithdrawRequest(futures) { ExchangeType = "F4", EntrustNo = raised.Task.Result.EntrustNo }, cancel)));
                Assert.True(refused.Task.Wait(10000), "the cancel's refusal did not come back");
                Assert.Equal(362451, refused.Task.Result);
            }
            finally
            {
                api.EntrustReturn -= seen;
                UfxCallback.OnErrorResponse -= onError;
            }
        }

        [Fact]
        public void TheOrderPushSubscriptionIsAcceptedForTheFundAccount()
        {
            var handler = Handler();
            handler.Connect(5000);
            var api = new FutuUFTApi(handler);

            // As FutuUFTTradeData subscribes after login and after each reconnection.
            var subscribe = api.Subscribe(new FutuSubscribeRequest(null) { FundAccount = "800001", IssueType = 33101 });

            Assert.True(subscribe.Wait(10000), "the subscription did not end");
            Assert.False(subscribe.Result.HasError, subscribe.Result.ErrorInfo);
        }

        [Fact]
        public void AFuturesQueryThatCannotBeSentComesBackAsAReplyWithItsError()
        {
            // Never connected: the call fails in the transport, and the query reports it on the
            // reply instead of throwing.
            var api = new FutuUFTApi(Handler());

            var balance = api.QueryBalance(new FutuQryBalanceRequest(null) { FundAccount = "800001" });

            Assert.True(balance.Wait(10000), "the query did not end");
            Assert.True(balance.Result.HasError);
            Assert.Empty(balance.Result.Result);
        }

        [Fact]
        public void AFuturesOrderThatCannotBeSentComesBackAsAnErrorAndRaisesNoOrder()
        {
            // Never connected: the order panel shows the reply's error, and the order-status
            // subscribers see no order that was never placed.
            var api = new FutuUFTApi(Handler());
            FutuQryEntrustResponse raised = null;
            api.EntrustReturn += order => raised = order;

            var entrust = api.Entrust(new FutuEntrustRequest(null) { FundAccount = "800001", ContractCode = "IF2512", EntrustAmount = 2, EntrustPrice = 3800.2 });

            Assert.True(entrust.Wait(10000), "the order did not end");
            Assert.True(entrust.Result.HasError);
            Assert.False(string.IsNullOrEmpty(entrust.Result.ErrorInfo));
            Assert.Null(raised);
        }
    }
}
