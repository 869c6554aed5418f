using System.Linq;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The quick order, fast trade, swerve, time momentum and grab tools (WPF plug-ins) size a credit
    // order by the counter's maximum (QuerySecuMaxBuy on the logged-in credit user, 335001 as shipped)
    // and place no more than it: a financing buy's and a short sell's.
    public class CreditMaxBuyTests
    {
        [Fact]
        public void ACreditOrderIsSizedByTheCountersMaximum()
        {
            var credit = LoginTests.CreditLogIn();
            var (financing, shortSell) = TradeDataTests.Run(() =>
            {
                // As the tools send it: the price, side and credit type of the order, cash group '1'.
                SecuMaxBuyQryRequest Max(string code, char bs, char type) => new SecuMaxBuyQryRequest(credit)
                {
                    ExchangeType = "1", StockCode = code, EntrustPrice = 10.5, EntrustBs = bs, EntrustProp = "0", EntrustType = type, AssetProp = credit.AssetProp, CashGroupProp = '1'
                };
                return (TradeDataTests.Answer(credit.Api.QuerySecuMaxBuy(Max("600000", '1', '6'))), TradeDataTests.Answer(credit.Api.QuerySecuMaxBuy(Max("600000", '2', '7'))));
            });

            Assert.False(financing.HasError, financing.ErrorInfo);
            Assert.True(financing.Response.EnableBuyAmount > 0);
            Assert.False(shortSell.HasError, shortSell.ErrorInfo);
            // What the counter still lends of the target stock 600000 (100000 less the short sales filled).
            Assert.InRange(shortSell.Response.EnableBuyAmount, 1, 100000);
        }
    }
}
