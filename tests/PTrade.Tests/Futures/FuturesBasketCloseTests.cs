using System.Collections.Concurrent;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Futures
{
    // 019's basket import sends a futures row through its FuturesEntrustApply (EntrustAsync of the futures
    // account that LoginHelper.FutuLogin logs in); the screen is a WPF tool plug-in, whose type does not
    // load under Mono, so the row goes out as that method sends it.
    public class FuturesBasketCloseTests
    {
        // A close ('C') of more lots than the account holds on the other side is refused, and the
        // holds and funds stay as they were.
        [Fact]
        public void ABasketCloseLargerThanTheHoldingIsRefusedAndLeavesTheBookAsItWas()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var data = (FutuTradeData)futures.TradeData;
            (int, double) Book() => TradeDataTests.Run(() =>
            {
                TradeDataTests.Query(() => data.QueryHoldInfo());
                TradeDataTests.Query(() => data.QueryBalanceInfo());
                return (data.HoldInfos.Where(h => h.ContractCode == "IF2512").Sum(h => h.EntrustBS == '1' ? h.HoldAmount : -h.HoldAmount), data.BalanceInfos.Single().TotalBalance);
            });
            var before = Book();
            var refused = new ConcurrentDictionary<int, string>();
            OnErrorResponse onError = (code, info, functionNo, id) => refused[id] = info;
            UfxCallback.OnErrorResponse += onError;
            try
            {
                // The request that FuturesEntrustApply builds of a basket row, sent as it sends it.
                int requestId = RequestId.New();
                TradeDataTests.Run(() => futures.Api.EntrustAsync(new FutuEntrustRequest(futures)
                {
                    OpEntrustWay = futures.OpEntrustWay, FrontId = futures.FrontId, SessionId = futures.SessionId, ExchangeType = "F4", ContractCode = "IF2512",
                    EntrustBS = '2', FuturesDirection = 'C', EntrustPrice = 3800, EntrustAmount = before.Item1 + 1000
                }, requestId));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => refused.ContainsKey(requestId), 10000), "the close was not refused");
            }
            finally
            {
                UfxCallback.OnErrorResponse -= onError;
            }
            Assert.Equal(before, Book());
        }
    }
}
