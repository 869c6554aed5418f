using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // With PTrade on, the arbitrage tools' ETF redemption (062 DataApi.ETFRedeem, through
    // SecuApiService) goes out on PTradeApi: it answers with the order's number, and the order list
    // holds the order under that number and its exchange.
    public class PTradeETFRedeemTests
    {
        [Fact]
        public void AnETFRedemptionIsNumberedAndListed()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var data = (SecuTradeData)secu.TradeData;
            var redeemed = TradeDataTests.Run(() => new DataApi { SecuUser = secu }.ETFRedeem(new SELLAFEN.ETFRedeemRequest
            {
                StockCode = "510050", Market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), EntrustAmount = 900000, EntrustPrice = 2.8, BatchNo = 1
            }));

            Assert.False(redeemed.IsError, redeemed.ErrorInfo);
            Assert.False(TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo())).HasError);
            var listed = data.EntrustDictionary[redeemed.EntrustNo + "&1"];
            Assert.Equal(("510050", 900000), (listed.StockCode, listed.EntrustAmount));
        }
    }
}
