using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's new-share screens are WPF plug-ins; these make their calls for the user the login gives,
    // through its trade API (UFTApi) and the T2 stand-in: the subscription screen's list of issues and
    // quota (NewShareSubscribeViewModel.InitNewShareInfos) and its subscription (SubscribeExe, the panel's
    // order of the issue's code), then the sign-number and lucky-number queries of
    // NewShareSignNumberViewModel and NewShareGetQueryViewModel, and the margin screen's quota.
    public class NewShareTests
    {
        [Fact]
        public void AnIssueIsSubscribedWithinItsQuotaAndTheSignAndLuckyNumbersListTheSubscription()
        {
            var secu = Login.LoginTests.LogIn();
            var company = CompanyService.Instance.GetCompany(secu);
            var issue = TradeDataTests.Run(() => TradeDataTests.Answer(company.QueryNewStock(new NewStockQryRequest(secu) { SubStockType = "" })))
                .Result.Single(i => i.StockCode == "732001");
            var quota = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.QueryPurchaseQuota(new PurchaseQuotaQryRequest(secu))))
                .Result.First(q => q.ExchangeType == issue.ExchangeType);
            int amount = company.GetNewStockSubscribeAmount(issue, quota);
            Reply<EntrustResponse> Subscribe(int shares) => TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu)
            {
                ExchangeType = issue.ExchangeType, StockCode = issue.StockCode, EntrustPrice = issue.LastPrice, EntrustAmount = shares, EntrustBs = EntrustBs.Buy,
                EntrustProp = Constant.PURCHASE_ENTRUST_PROP
            })));

            var subscribed = Subscribe(amount);
            Assert.False(subscribed.HasError, subscribed.ErrorInfo);
            var signs = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.QueryHisPurchaseMatch(new HisPurchaseMatchQryRequest(secu) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today })));
            var lucky = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.QueryHisLuckyInfo(new HisLuckyInfoQryRequest(secu) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today })));

            Assert.False(signs.HasError, signs.ErrorInfo);
            var sign = signs.Result.Single(s => s.EntrustNo == subscribed.Response.EntrustNo);
            Assert.Equal(amount / issue.BuyUnit, sign.OccurAmount);
            Assert.False(lucky.HasError, lucky.ErrorInfo);
        }

        [Fact]
        public void TheMarginNewShareScreenGetsTheCreditAccountsQuota()
        {
            var credit = Login.LoginTests.CreditLogIn();
            var quota = TradeDataTests.Run(() => TradeDataTests.Answer(credit.Api.QueryMarginPurchaseQuota(new PurchaseQuotaQryRequest(credit))));

            Assert.False(quota.HasError, quota.ErrorInfo);
            // The credit account 10002 holds 600000 in Shanghai: a quota there.
            Assert.True(quota.Result.Single(q => q.ExchangeType == "1").EnableAmount > 0);
        }
    }
}
