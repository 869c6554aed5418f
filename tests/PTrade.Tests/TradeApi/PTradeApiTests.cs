using System.Threading;
using Bribebex.TradeApi;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // PTradeApi packs its orders, cancels and queries through UfxFunction on the program's shared
    // T2 connection, which these tests point at the T2 stand-in server.
    public class PTradeApiTests
    {
        private static PTradeApi Connect()
        {
            Infrastructure.TradeDataTests.Connect();
            return new PTradeApi();
        }

        [Fact]
        public void AStockOrderIsPackedAndAnsweredThroughTheEntrustCallback()
        {
            var api = Connect();
            int function = 0, errorNo = 0;
            using (var done = new ManualResetEventSlim())
            {
                OnEntrustResponse answered = (response, functionNo, requestId) =>
                {
                    if (requestId != 92001) return;
                    function = functionNo;
                    done.Set();
                };
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId != 92001) return;
                    errorNo = code;
                    done.Set();
                };
                UfxCallback.OnEntrustResponse += answered;
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    var request = new EntrustRequest(null)
                    {
                        FundAccount = "100001", StockAccount = "A100001", ExchangeType = "1", StockCode = "600570",
                        EntrustAmount = 300, EntrustPrice = 12.5, EntrustBs = EntrustBs.Buy
                    };

                    Assert.Equal(92001, api.EntrustAsync(request, 92001));
                    Assert.True(done.Wait(10000), "no answer to the order");
                }
                finally
                {
                    UfxCallback.OnEntrustResponse -= answered;
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.Equal(0, errorNo);
            Assert.Equal(362200, function);
        }

        [Fact]
        public void ACancelIsPackedAndAnsweredThroughTheWithdrawCallback()
        {
            var api = Connect();
            int function = 0, errorNo = 0;
            using (var done = new ManualResetEventSlim())
            {
                OnWithdrawResponse answered = (response, functionNo, requestId) =>
                {
                    if (requestId != 92002) return;
                    function = functionNo;
                    done.Set();
                };
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId != 92002) return;
                    errorNo = code;
                    done.Set();
                };
                UfxCallback.OnWithdrawResponse += answered;
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    var request = new WithdrawRequest(null) { FundAccount = "100001", ExchangeType = "1", StockCode = "600570", EntrustNo = "77&1" };

                    Assert.Equal(92002, api.WithdrawAsync(request, 92002));
                    Assert.True(done.Wait(10000), "no answer to the cancel");
                    // The cancel sends the order number without the exchange part.
                    Assert.Equal("77", request.EntrustNo);
                }
                finally
                {
                    UfxCallback.OnWithdrawResponse -= answered;
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.Equal(0, errorNo);
            Assert.Equal(362201, function);
        }

        [Fact]
        public void AnAwaitedCancelAnswersWithTheOrderNumberItSent()
        {
            var api = Connect();
            var request = new WithdrawRequest(null) { FundAccount = "100001", ExchangeType = "1", StockCode = "600570", EntrustNo = "78&1" };

            var cancel = api.Withdraw(request);

            Assert.True(cancel.Wait(10000), "the cancel did not end");
            Assert.False(cancel.Result.HasError, cancel.Result.ErrorInfo);
            // The answer names no order, so the number sent (without its exchange part) comes back.
            Assert.Equal("78", cancel.Result.Response.EntrustNo);
        }

        [Fact]
        public void AnEntrustQueryEndsOnAnEmptyPage()
        {
            var api = Connect();
            var request = new EntrustQryRequest(null) { FundAccount = "100001", QueryRequestNum = 50 };

            var query = api.QueryEntrust(request);

            Assert.True(query.Wait(10000), "the paged query did not end");
            Assert.False(query.Result.HasError, query.Result.ErrorInfo);
            Assert.Empty(query.Result.Result);
        }

        [Fact]
        public void ADeliveryOrderQuerySendsAValueForEveryFieldItDeclares()
        {
            var api = Connect();
            var request = new DeliveryOrderQryRequest(null) { FundAccount = "100001", QueryRequestNum = 50 };

            var query = api.QueryDeliveryOrder(request);

            Assert.True(query.Wait(10000), "the paged query did not end");
            // A packet whose last row is short of its fields never reaches the stand-in: the reply would carry that error.
            Assert.False(query.Result.HasError, query.Result.ErrorInfo);
            Assert.Empty(query.Result.Result);
        }

        [Fact]
        public void AnAwaitedSchemeCancelComesBackWithoutRows()
        {
            var api = Connect();
            var request = new SchemeDetailCancelRequest(null) { SchemeId = 8, AlgoOrdId = 9, MarketNo = '1', SubmittedNumber = 1, SchemeDetailCancelObj = new System.Collections.Generic.List<long> { 5 } };

            var cancel = api.SchemeDetailCancel(request);

            Assert.True(cancel.Wait(10000), "the cancel did not end");
            Assert.False(cancel.Result.HasError, cancel.Result.ErrorInfo);
            Assert.Null(cancel.Result.Response.SchemeDetailCancelStatusOBJ);
        }
    }
}
