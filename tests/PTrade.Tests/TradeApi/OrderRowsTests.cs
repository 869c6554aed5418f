using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;
using static PTrade.Tests.TradeApi.OrderReturnsTests;

namespace PTrade.Tests.TradeApi
{
    // The order lists of the logged-in cash and credit users (SecuTradeData, CreTradeData), under
    // the trade API of the shipped settings (UFTApi) and with PTrade on (PTradeApi): an order of
    // each kind the panels send (a plain one and the parts of a split, as the order panels send
    // them through the user, the parts of a batch, a Shenzhen one, a plain margin order and a
    // margin split) is one row, keyed as the pushed answer keyed it, a filled one is not offered
    // for cancel and an open one is cancelled through it.
    public class OrderRowsTests
    {
        // The rows of a list that stand for each order, by the counter's number.
        private static List<List<T>> Rows<T>(IDictionary<string, T> list, IEnumerable<string> orders) =>
            orders.Select(o => list.Where(r => Number(r.Key) == Number(o)).Select(r => r.Value).ToList()).ToList();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EachOrderIsOneRowOfItsListFilledOnesAreNotCancellableAndOpenOnesAreCancelled(bool ptrade)
        {
            var secu = ptrade ? LoginTests.LogInOnPTrade() : LoginTests.LogIn();
            var credit = ptrade ? LoginTests.CreditLogInOnPTrade() : LoginTests.CreditLogIn();
            var data = (SecuTradeData)secu.TradeData;
            var creditData = (CreTradeData)credit.TradeData;
            // 600000's last price at the stand-in is 10.50: a buy at it fills, one below it stays open.
            // 000001's (Shenzhen, "2") is 11.20.
            EntrustRequest Buy(double price, string exchange = "1", string code = "600000") => new EntrustRequest(secu) { ExchangeType = exchange, StockCode = code, EntrustAmount = 100, EntrustPrice = price, EntrustBs = EntrustBs.Buy, EntrustProp = "0" };
            MarginEntrustRequest CreditBuy(double price) => new MarginEntrustRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = price, EntrustBs = '1', EntrustProp = "0", EntrustType = '0' };

            var (filled, open, creditFilled, creditOpen) = TradeDataTests.Run(() =>
            {
                var plain = TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy(10.5) }));
                var split = TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy(10.0), Buy(10.0) }));
                var batch = TradeDataTests.Answer(secu.Api.SecuBatchEntrust(new SecuBatchEntrustRequest(secu)
                {
                    EntrustNum = 2, ExchangeTypeStr = "11", EntrustBsStr = "11", StockCodeStr = "600000|600000|", EntrustPriceStr = "10.5|10.0|", EntrustAmountStr = "100|100|", EntrustPropStr = "00"
                }));
                var shenzhen = TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy(11.0, "2", "000001") }));
                var creditPlain = TradeDataTests.Answer(credit.Api.MarginEntrust(CreditBuy(10.5)));
                var creditSplit = TradeDataTests.Answer(credit.BatchEntrust(new List<MarginEntrustRequest> { CreditBuy(10.0), CreditBuy(10.0) }));
                foreach (var reply in new Reply[] { plain, split, batch, shenzhen, creditPlain, creditSplit }) Assert.False(reply.HasError, reply.ErrorInfo);
                var parts = batch.Response.EntrustNoStr.Split('|');
                return (new[] { plain.Response.Responses[0].EntrustNo, parts[0] }, split.Response.Responses.Select(r => r.EntrustNo).Concat(new[] { parts[1], shenzhen.Response.Responses[0].EntrustNo }).ToList(),
                    new[] { creditPlain.Response.EntrustNo }, creditSplit.Response.Responses.Select(r => r.EntrustNo).ToList());
            });
            var orders = filled.Concat(open).ToList();
            var creditOrders = creditFilled.Concat(creditOpen).ToList();
            // The cash order list (GetEntrustInfos), which the order query screen lists and cancels from.
            List<List<EntrustQryResponse>> Listed() => orders.Select(o => data.GetEntrustInfos(e => Number(e.EntrustNo) == Number(o))).ToList();
            // A fill comes with its deal return, a moment after the order's booking.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => Listed().Select((r, i) => r.Count == 1 && r[0].EntrustStatus == (i < filled.Length ? '8' : '2')).All(shown => shown)
                && Rows(creditData.EntrustDictionary, creditFilled).All(r => r.Count == 1 && r[0].EntrustStatus == '8'), 20000), "the orders' returns did not make one reported or filled row each");
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            TradeDataTests.Run(() => TradeDataTests.Query(() => creditData.QueryEntrustInfo()));

            // The cancel-all of each list: the rows of these orders that it offers for cancel.
            var chosen = Listed().SelectMany(r => r).Where(e => e.CanCancel).ToList();
            var creditChosen = Rows(creditData.EntrustDictionary, creditOrders).SelectMany(r => r).Where(e => e.CanCancel).ToList();
            Assert.Equal(open.Select(Number).OrderBy(n => n), chosen.Select(e => Number(e.EntrustNo)).OrderBy(n => n));
            Assert.Equal(creditOpen.Select(Number).OrderBy(n => n), creditChosen.Select(e => Number(e.EntrustNo)).OrderBy(n => n));
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchWithdraw(chosen.ConvertAll(e => new WithdrawRequest(secu) { EntrustNo = e.EntrustNo, EntrustProp = e.EntrustProp, ExchangeType = e.ExchangeType }))));
            var creditCancel = TradeDataTests.Run(() => TradeDataTests.Answer(credit.BatchWithdraw(creditChosen.ConvertAll(e => new MarginWithdrawRequest(credit) { EntrustNo = e.EntrustNo, ExchangeType = e.ExchangeType }))));
            Assert.Equal((open.Count, 0), (cancel.Response.SuccessNum, cancel.Response.FailNum));
            Assert.Equal((creditOpen.Count, 0), (creditCancel.Response.SuccessNum, creditCancel.Response.FailNum));

            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            TradeDataTests.Run(() => TradeDataTests.Query(() => creditData.QueryEntrustInfo()));
            var rows = Listed();
            var creditRows = Rows(creditData.EntrustDictionary, creditOrders);
            Assert.All(rows, r => Assert.Single(r));
            Assert.All(creditRows, r => Assert.Single(r));
            // Each row shows its order's status, amount and price.
            Assert.Equal(filled.Select(o => '8').Concat(open.Select(o => '6')), rows.Select(r => r[0].EntrustStatus));
            Assert.Equal(new[] { 10.5, 10.5, 10.0, 10.0, 10.0, 11.0 }, rows.Select(r => r[0].EntrustPrice));
            Assert.All(rows, r => Assert.Equal(100, r[0].EntrustAmount));
            Assert.Equal(creditFilled.Select(o => '8').Concat(creditOpen.Select(o => '6')), creditRows.Select(r => r[0].EntrustStatus));
        }

        // With PTrade on, the answer of an order sent without waiting (a plain one and the parts of
        // a split, as the order panels send them through the user, and a margin split) is pushed
        // into its order list before any query, under the answer's key and with the order's code,
        // amount and price; the query's row of that order is the same row.
        [Fact]
        public void UnderPTradeAnOrderSentWithoutWaitingIsPushedAsOneRowThatTheQueryMerges()
        {
            var secu = LoginTests.LogInOnPTrade();
            var credit = LoginTests.CreditLogInOnPTrade();
            var data = (SecuTradeData)secu.TradeData;
            var creditData = (CreTradeData)credit.TradeData;
            EntrustRequest Buy() => new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0" };
            MarginEntrustRequest CreditBuy() => new MarginEntrustRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '0' };
            var (orders, creditOrders) = TradeDataTests.Run(() =>
            {
                var plain = TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy() }));
                var split = TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy(), Buy() }));
                var creditSplit = TradeDataTests.Answer(credit.BatchEntrust(new List<MarginEntrustRequest> { CreditBuy(), CreditBuy() }));
                foreach (var reply in new Reply[] { plain, split, creditSplit }) Assert.False(reply.HasError, reply.ErrorInfo);
                return (plain.Response.Responses.Concat(split.Response.Responses).Select(r => r.EntrustNo).ToList(), creditSplit.Response.Responses.Select(r => r.EntrustNo).ToList());
            });
            // The list's handler of the answer may run just after the user's (and after the order's return).
            bool Answered<T>(System.Collections.Concurrent.ConcurrentDictionary<string, T> rows, List<string> keys, System.Func<T, bool> answered) => keys.All(k => rows.TryGetValue(k, out var row) && answered(row));
            for (int i = 0; i < 50 && !(Answered(data.EntrustDictionary, orders, r => r.IsGetResponse) && Answered(creditData.EntrustDictionary, creditOrders, r => r.IsGetResponse)); i++) System.Threading.Thread.Sleep(100);
            var pushed = orders.Select(o => data.EntrustDictionary.TryGetValue(o, out var row) ? row : null).ToList();
            var creditPushed = creditOrders.Select(o => creditData.EntrustDictionary.TryGetValue(o, out var row) ? row : null).ToList();
            Assert.All(pushed, r => Assert.Equal(("600000", 100, 10.5, true), (r?.StockCode, r?.EntrustAmount, r?.EntrustPrice, r?.IsGetResponse)));
            Assert.All(creditPushed, r => Assert.Equal(("600000", 100, 10.5, true), (r?.StockCode, r?.EntrustAmount, r?.EntrustPrice, r?.IsGetResponse)));

            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            TradeDataTests.Run(() => TradeDataTests.Query(() => creditData.QueryEntrustInfo()));
            Assert.All(Rows(data.EntrustDictionary, orders).Zip(pushed, (r, p) => (r, p)), x => Assert.Same(x.p, Assert.Single(x.r)));
            Assert.All(Rows(creditData.EntrustDictionary, creditOrders).Zip(creditPushed, (r, p) => (r, p)), x => Assert.Same(x.p, Assert.Single(x.r)));
        }
    }
}
