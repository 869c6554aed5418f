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

        // The new-bond list, on the shipped settings and with PTrade on: the subscription screen's
        // (InitNewBondInfos, and NewSharePopupViewModel's, sub type B).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheNewBondListNamesTheBonds(bool ptrade)
        {
            var secu = ptrade ? Login.LoginTests.LogInOnPTrade() : Login.LoginTests.LogIn();
            var bonds = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(secu).QueryNewBond(new NewStockQryRequest(secu) { SubStockType = "B" })));

            Assert.Equal(new[] { "754001" }, bonds.Result.Select(b => b.StockCode));
        }

        // The lucky-number screen's name lookup of a row (NewShareGetQueryViewModel.GetStockInfo), on the
        // shipped settings and with PTrade on.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheLuckyListsLookupNamesTheIssue(bool ptrade)
        {
            var secu = ptrade ? Login.LoginTests.LogInOnPTrade() : Login.LoginTests.LogIn();
            var name = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(secu).GetStockInfo(new InputConfirmRequest(secu) { EntrustProp = "0", StockCode = "732001", ExchangeType = "1" })));

            Assert.False(name.HasError, name.ErrorInfo);
            Assert.Equal("沪新股示例", name.Response.StockName);
        }

        // With PTrade on, the sign-number screen (NewShareSignNumberViewModel) lists a subscription of the account
        // (here sent on the shipped settings: PTrade's awaited order reads no answer) under its order's number,
        // from its first sign number.
        [Fact]
        public void WithPTradeOnASubscriptionsSignNumbersCarryItsOrderAndFirstNumber()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var uft = Login.LoginTests.LogIn();
            // 301001, a Shenzhen issue at 20.00: one sign number per 500 shares.
            var subscribed = TradeDataTests.Run(() => TradeDataTests.Answer(uft.Api.Entrust(new EntrustRequest(uft)
            {
                ExchangeType = "2", StockCode = "301001", EntrustPrice = 20, EntrustAmount = 1000, EntrustBs = EntrustBs.Buy, EntrustProp = Constant.PURCHASE_ENTRUST_PROP
            })));
            Assert.False(subscribed.HasError, subscribed.ErrorInfo);
            var signs = TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.QueryHisPurchaseMatch(new HisPurchaseMatchQryRequest(secu) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today })));

            Assert.False(signs.HasError, signs.ErrorInfo);
            var sign = signs.Result.Single(s => s.EntrustNo == subscribed.Response.EntrustNo);
            Assert.Equal(2, sign.OccurAmount);
            Assert.True(sign.SerialNo >= 10000001, sign.SerialNo.ToString());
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
