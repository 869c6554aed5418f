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

        // With PTrade on (362825), the financed market value that 033's asset panel and 051's window message show: a
        // financed buy of 100 at 600000's last price (10.50) adds its shares at that price.
        [Fact]
        public void WithPTradeOnAFinancedBuyAddsItsSharesToTheFinancedMarketValue()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var data = TradeDataTests.Run(() => new CreTradeData(credit));
            double Financed() => TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryCreditAssetInfo())).HasError ? double.NaN : data.CreditAssetInfo.FinMarketValue;
            double before = Financed();
            var buy = TradeDataTests.Call(() => credit.Api.MarginEntrust(new Bribebex.TradeApi.MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6', CashGroupProp = '1'
            }));

            Assert.False(buy.HasError, buy.ErrorInfo);
            Assert.Equal(before + 1050, Financed(), 6);
        }
    }
}
