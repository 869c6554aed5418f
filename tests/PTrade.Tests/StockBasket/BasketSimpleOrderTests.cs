using System.Collections.Concurrent;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    // 019's simple basket (BasketSimpleViewModel, a WPF tool plug-in that does not load under Mono)
    // splits a pasted basket into one order per line; the rule that reads the lines, groups them by
    // account and kind and picks each kind's order lives in the view model. Each line goes to the
    // counter under a request id of its own, by which the screen matches the answer or the refusal
    // (UfxCallback.OnErrorResponse) to that line. This test sends two lines of one stock account as
    // the screen builds them, through its trade API against the T2 stand-in: an after-hours buy (the
    // stock-account option order) and a plain buy.
    public class BasketSimpleOrderTests
    {
        [Fact]
        public void EachLineOfAPasteGoesToTheCounterUnderItsOwnRequestId()
        {
            Assert.Equal(EntrustBsEnum.SecuBuy.GetUserType(), EntrustBsEnum.AHEntrustBuy.GetUserType());
            var refused = new ConcurrentDictionary<int, string>();
            var answered = new ConcurrentDictionary<int, int>();
            int afterHours = RequestId.New(), buy = RequestId.New();
            using (var done = new ManualResetEventSlim())
            {
                OnErrorResponse onError = (code, info, functionNo, requestId) => refused[requestId] = info;
                OnEntrustResponse onAnswer = (response, functionNo, requestId) =>
                {
                    answered[requestId] = functionNo;
                    if (requestId == buy) done.Set();
                };
                UfxCallback.OnErrorResponse += onError;
                UfxCallback.OnEntrustResponse += onAnswer;
                try
                {
                    TradeDataTests.Run(() =>
                    {
                        var user = new SecuUser { FundAccount = "100019", NodeType = NodeType.UF20, Api = new PTradeApi() };
                        TradeDataTests.Fund(user.FundAccount, 1050);
                        TradeDataTests.Answer(user.Api.OptAcctStockEntrustAsync(new OptAcctStockEntrustRequest(user) { CoverFlag = "0", CoverContractId = "600570", CoverQuantity = "100" }, afterHours));
                        return user.Api.EntrustAsync(new EntrustRequest(user) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0" }, buy);
                    });
                    Assert.True(done.Wait(20000), "no answer to the buy");
                }
                finally
                {
                    UfxCallback.OnErrorResponse -= onError;
                    UfxCallback.OnEntrustResponse -= onAnswer;
                }
            }

            Assert.Equal(362200, answered[buy]);
            Assert.False(refused.ContainsKey(afterHours));
            Assert.False(refused.ContainsKey(buy));
        }
    }
}
