using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // With PTrade on, the ETF screens' awaited redemption (018 ETFTrendViewModel.ETFSwapRedemption,
    // through SecuApiService) goes out on PTradeApi: it comes back numbered, the number the screen keys
    // its trade by, and the order list reads the order back under it; one of no shares is refused.
    public class PTradeETFRedeemTests
    {
        [Fact]
        public void AnAwaitedETFRedemptionIsNumberedAndListedUnderItsNumber()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var data = (SecuTradeData)secu.TradeData;
            Reply<EntrustResponse> Redeem(int amount) => TradeDataTests.Run(() => TradeDataTests.Answer(secu.SecuApiService.ETFRedeem(new ETFRedeemRequest(secu)
            {
                ExchangeType = "1", StockCode = "510050", EntrustAmount = amount, EntrustPrice = 2.8, EntrustBs = '2', EntrustProp = "0"
            })));
            var redeemed = Redeem(900000);

            Assert.False(redeemed.HasError, redeemed.ErrorInfo);
            Assert.True(Redeem(0).HasError);
            Assert.False(TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo())).HasError);
            var listed = data.EntrustDictionary[redeemed.Response.EntrustNo];
            Assert.Equal(("510050", '2'), (listed.StockCode, listed.EntrustBS));
        }
    }
}
