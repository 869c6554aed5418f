using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's new-share screen (NewShareShellViewModel, a WPF plug-in, followed through the code) asks the
    // container for its tabs by name. Its tab of the subscriptions still open (不中签新股) and its tab of
    // those cancelled (新股申购撤销记录) list the trade data's orders of the subscription entrust property
    // (QueryStockEntrustViewModel's refresh, narrowed by the tab's filter on the fields asserted), for the user the
    // login gives on the shipped settings (UFTApi) and with PTrade on, through its trade API and the T2 stand-in.
    public class NewShareTabsTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheNewShareScreenListsAnOpenSubscriptionAndACancelledOneInTheirTabs(bool ptrade)
        {
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.ViewModels.UnFinishedNewSharesEntrustQueryViewModel" }, Menu.Exports.ByContract["UnFinishedNewSharesEntrustQueryViewModel"]);
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.ViewModels.CancelOrderQryViewModel" }, Menu.Exports.ByContract["CancelOrderQryViewModel"]);
            var secu = ptrade ? Login.LoginTests.LogInOnPTrade() : Login.LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            // Two subscriptions of the Shenzhen issue of the data file, as the subscription panel sends them.
            EntrustRequest Subscription() => new EntrustRequest(secu)
            {
                ExchangeType = "2", StockCode = "301001", EntrustPrice = 20.00, EntrustAmount = 500, EntrustBs = EntrustBs.Buy, EntrustProp = Constant.PURCHASE_ENTRUST_PROP
            };
            var sent = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchEntrust(new[] { Subscription(), Subscription() })));
            Assert.False(sent.HasError, sent.ErrorInfo);
            string open = sent.Response.Responses[0].EntrustNo, cancelled = sent.Response.Responses[1].EntrustNo;
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchWithdraw(new List<WithdrawRequest>
            {
                new WithdrawRequest(secu) { EntrustNo = cancelled, EntrustProp = Constant.PURCHASE_ENTRUST_PROP, ExchangeType = "2" }
            })));
            Assert.False(cancel.HasError, cancel.ErrorInfo);

            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            // The orders' returns may be handled after the query's answer: the rows follow them to the counter's state.
            (string, bool, int)[] Listed() => data.GetEntrustInfos(e => e.EntrustNo == open || e.EntrustNo == cancelled).OrderBy(e => e.EntrustNo != open)
                .Select(e => (e.EntrustProp, e.CanCancel, e.WithdrawAmount)).ToArray();
            var expected = new[] { (Constant.PURCHASE_ENTRUST_PROP, true, 0), (Constant.PURCHASE_ENTRUST_PROP, false, 500) };
            TradeApi.OrderReturnsTests.Until(() => Listed().SequenceEqual(expected), "the rows did not follow the counter");
        }
    }
}
