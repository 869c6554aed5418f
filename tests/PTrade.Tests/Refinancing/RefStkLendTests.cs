using Bribebex.TradeApi;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Refinancing
{
    // 040's lending screen (RefStkLendEntrustViewModel) sends its order through PTradeApi.RefStkLendAsync
    // (function 362239) on the program's shared T2 connection, pointed here at the T2 stand-in, which
    // numbers an order whose packet reads whole and whose amount is positive, and refuses other amounts.
    public class RefStkLendTests
    {
        private static Reply<RefStkLendResponse> Lend(int amount, out EntrustQryResponse raised)
        {
            Infrastructure.TradeDataTests.Connect();
            EntrustQryResponse order = null;
            OnEntrustReply listener = (reply, isSuccess) => order = reply as EntrustQryResponse ?? order;
            UfxCallback.OnEntrustReply += listener;
            try
            {
                // The values the screen sets on its request.
                var request = new RefStkLendRequest(null)
                {
                    FundAccount = "10001", ExchangeType = "1", StockCode = "600000", EntrustAmount = amount,
                    RefTerm = 14, RefbusiCode = "171101", CbpconferId = "C0007", RefbaseRate = 2.5
                };
                var lend = new PTradeApi().RefStkLendAsync(request);
                Assert.True(lend.Wait(10000), "the lending order did not end");
                raised = order;
                return lend.Result;
            }
            finally
            {
                UfxCallback.OnEntrustReply -= listener;
            }
        }

        [Fact]
        public void ALendingOrderIsNumberedByTheCounterAndReportedWithTheScreensValues()
        {
            var reply = Lend(100, out var raised);

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.False(string.IsNullOrEmpty(reply.Response.EntrustNo));
            Assert.NotNull(raised);
            Assert.Equal(reply.Response.EntrustNo, raised.EntrustNo);
            Assert.Equal("600000", raised.StockCode);
            Assert.Equal(100, raised.EntrustAmount);
            Assert.Equal("171101", raised.EntrustProp);
        }

        [Fact]
        public void ALendingOrderIsReportedWithTheCountersDateAndTime()
        {
            var reply = Lend(100, out var raised);

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(T2Sdk.T2Counter.Today, raised.InitDate);
            Assert.NotEqual(0, raised.EntrustTime);
        }

        [Fact]
        public void ALendingOrderRefusedByTheCounterComesBackAsAnErrorAndIsNotReported()
        {
            var reply = Lend(0, out var raised);

            Assert.True(reply.HasError);
            Assert.Contains("amount", reply.ErrorInfo);
            Assert.Null(reply.Response.EntrustNo);
            Assert.Null(raised);
        }
    }
}
