using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // The margin panels show the credit account's assets that CreTradeData.QueryCreditAssetInfo
    // reads (after the funds, as the margin refresh does) through the trade API and the T2 stand-in;
    // 033's credit asset screen lists the rows of HSCompany.GetCreditAssetInfos: that one row alone.
    public class CreditAssetTests
    {
        // The stand-in's credit account 10002 has a financing quota of 1,000,000. The trade data is
        // the logged-in credit user's kind, made afresh so that the user's own refresh, which runs
        // the same queries in the background, does not answer in between.
        [Fact]
        public void TheCreditAssetsOfTheLoggedInCreditAccountAreTheCountersRow()
        {
            var credit = Login.LoginTests.CreditLogIn();
            var data = TradeDataTests.Run(() => new CreTradeData(credit));
            var reply = TradeDataTests.Run(() =>
            {
                TradeDataTests.Query(() => data.QueryCapitalInfo());
                return TradeDataTests.Query(() => data.QueryCreditAssetInfo());
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(1000000, data.CreditAssetInfo.FinMaxQuota, 6);
            Assert.Equal(data.CapitalInfo.EnableBalance, data.CreditAssetInfo.AssureEnbuyBalance, 6);
            var screen = TradeDataTests.Call(() => CompanyService.Instance.GetCompany(credit).GetCreditAssetInfos(""));
            Assert.Equal(1000000, Assert.Single(screen.Result).FinMaxQuota, 6);
        }
    }
}
