using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // With PTrade on, the arbitrage tools' ETF creation and redemption (062 DataApi.ETFApply and
    // ETFRedeem, through SecuApiService) go out on PTradeApi: each answers with the order's number,
    // and the order list holds the order under that number and its exchange, on its side.
    public class PTradeETFRedeemTests
    {
        [Fact]
        public void AnETFCreationAndRedemptionAreNumberedAndListedOnTheirSides()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var data = (SecuTradeData)secu.TradeData;
            var api = new DataApi { SecuUser = secu };
            var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
            var (created, redeemed) = TradeDataTests.Run(() => (api.ETFApply(new SELLAFEN.ETFApplyRequest { StockCode = "510050", Market = market, EntrustAmount = 60000, BatchNo = 2 }),
                api.ETFRedeem(new SELLAFEN.ETFRedeemRequest { StockCode = "510050", Market = market, EntrustAmount = 60000, EntrustPrice = 2.8, BatchNo = 1 })));

            Assert.False(created.IsError, created.ErrorInfo);
            Assert.False(redeemed.IsError, redeemed.ErrorInfo);
            Assert.False(TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo())).HasError);
            var (creation, redemption) = (data.EntrustDictionary[created.EntrustNo + "&1"], data.EntrustDictionary[redeemed.EntrustNo + "&1"]);
            Assert.Equal(("510050", 60000, '1'), (creation.StockCode, creation.EntrustAmount, creation.EntrustBS));
            Assert.Equal(("510050", 60000, '2'), (redemption.StockCode, redemption.EntrustAmount, redemption.EntrustBS));
        }
    }
}
