using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // The order query of 074 (QueryStockEntrustViewModel) cancels the rows of its list
    // (SecuTradeData.GetEntrustInfos) that CanCancel lets through, by SecuUser.BatchWithdraw, for
    // the user that the login gives, on its trade API (UFTApi) and the T2 stand-in.
    public class StockEntrustQueryTests
    {
        [Fact]
        public void TheOrderListCancelsItsOpenOrdersAndNotAFilledOne()
        {
            var secu = Login.LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            // As the order panel sends them (SecuUser.BatchEntrust): two buys of 600000 under its
            // last price at the stand-in (10.50), which stay reported, and one at it, which fills.
            EntrustRequest Buy(double price) => new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = price, EntrustBs = EntrustBs.Buy, EntrustProp = "0" };
            var sent = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchEntrust(new[] { Buy(10.0), Buy(10.0), Buy(10.5) })));
            Assert.False(sent.HasError, sent.ErrorInfo);
            var numbers = sent.Response.Responses.Select(r => r.EntrustNo).ToList();
            List<EntrustQryResponse> Listed()
            {
                TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
                return data.GetEntrustInfos(e => numbers.Contains(e.EntrustNo));
            }

            // The fill comes with its deal return, a moment after the order's booking return (which shows it reported):
            // the row is filled once the deal return has updated it, after the deal is listed.
            TradeApi.OrderReturnsTests.Until(() => data.GetEntrustInfos(e => e.EntrustNo == numbers[2]).Any(e => e.EntrustStatus == '8'), "the fill did not reach the list");
            var chosen = Listed().Where(e => e.CanCancel).ToList();
            Assert.Equal(numbers.Take(2).OrderBy(n => n), chosen.Select(e => e.EntrustNo).OrderBy(n => n));
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchWithdraw(chosen.ConvertAll(e => new WithdrawRequest(secu) { EntrustNo = e.EntrustNo, EntrustProp = e.EntrustProp, ExchangeType = e.ExchangeType }))));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal(2, cancel.Response.SuccessNum);
            // Each order is one row of the list: the two cancelled, the filled one left.
            var listed = Listed();
            Assert.Equal(new[] { '6', '6', '8' }, numbers.Select(n => listed.Single(e => e.EntrustNo == n).EntrustStatus));
        }
    }
}
