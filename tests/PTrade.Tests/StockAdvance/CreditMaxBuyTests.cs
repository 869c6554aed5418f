using System.Linq;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The quick order, fast trade, swerve, time momentum and grab tools (WPF plug-ins) size a credit
    // order by the counter's maximum (QuerySecuMaxBuy on the logged-in credit user, 335001 as shipped)
    // and place no more than it: a financing buy what the financing quota left buys, a short sell what
    // can be lent. A code the counter does not list is refused.
    public class CreditMaxBuyTests
    {
        [Fact]
        public void ACreditOrderIsSizedByWhatTheQuotaLeftBuysAndAShortSellFindsNothingToLend()
        {
            var credit = LoginTests.CreditLogIn();
            var (quota, financing, shortSell, unlisted) = TradeDataTests.Run(() =>
            {
                // As the tools send it: the price, side and credit type of the order, cash group '1'.
                SecuMaxBuyQryRequest Max(string code, char bs, char type) => new SecuMaxBuyQryRequest(credit)
                {
                    ExchangeType = "1", StockCode = code, EntrustPrice = 10.5, EntrustBs = bs, EntrustProp = "0", EntrustType = type, AssetProp = credit.AssetProp, CashGroupProp = '1'
                };
                var asset = TradeDataTests.Answer(credit.Api.QueryCreditAsset(new CreditAssetQryRequest(credit)));
                return (asset.Result.Single().FinEnableQuota, TradeDataTests.Answer(credit.Api.QuerySecuMaxBuy(Max("600000", '1', '6'))),
                    TradeDataTests.Answer(credit.Api.QuerySecuMaxBuy(Max("600000", '2', '7'))), TradeDataTests.Answer(credit.Api.QuerySecuMaxBuy(Max("600570", '1', '6'))));
            });

            Assert.False(financing.HasError, financing.ErrorInfo);
            int lots = financing.Response.EnableBuyAmount;
            Assert.True(lots > 0 && lots % 100 == 0 && lots * 10.5 <= quota && (lots + 100) * 10.5 > quota, $"{lots} for a quota of {quota}");
            Assert.False(shortSell.HasError, shortSell.ErrorInfo);
            Assert.Equal(0, shortSell.Response.EnableAmount);
            Assert.True(unlisted.HasError);
        }
    }
}
