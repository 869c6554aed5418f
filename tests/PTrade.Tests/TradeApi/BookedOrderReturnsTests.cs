using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // Orders that the counter keeps reported at no price, a credit account's return of shares
    // (033's repay panel, MarginSecuReturn) and an income-bond row (019's basket, IncomeBondEntrust),
    // reach the order lists of the accounts' trade data from the counter's returns, as the
    // logged-in accounts take them on the shipped trade API.
    public class BookedOrderReturnsTests
    {
        private static string Number(string key) => key.Split('&', ':')[0];

        [Fact]
        public void AShareReturnAndAnIncomeBondRowAreListedWithNoQuery()
        {
            var secu = LoginTests.LogIn();
            var credit = LoginTests.CreditLogIn();
            var (shares, bond) = TradeDataTests.Run(() => (
                TradeDataTests.Answer(credit.Api.MarginSecuReturn(new MarginSecuReturnRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustBs = '2', EntrustType = '9', CashGroupProp = '1', WithdrawFlag = '0', EntrustProp = "0"
                })),
                TradeDataTests.Answer(secu.Api.IncomeBondEntrust(new IncomeBondEntrustRequest(secu) { StockCode = "SB0001", EntrustAmount = 1000, EntrustProp = "0", AssetProp = secu.AssetProp, QuoteNo = "Q1" }))));
            Assert.False(shares.HasError, shares.ErrorInfo);
            Assert.False(bond.HasError, bond.ErrorInfo);

            Assert.True(System.Threading.SpinWait.SpinUntil(() => ((CreTradeData)credit.TradeData).EntrustDictionary.Values.Any(e => Number(e.EntrustNo) == Number(shares.Response.EntrustNo) && e.EntrustStatus == '2')
                && ((SecuTradeData)secu.TradeData).EntrustDictionary.Values.Any(e => Number(e.EntrustNo) == bond.Response.EntrustNo && e.StockCode == "SB0001" && e.EntrustStatus == '2'), 10000),
                "the share return and the income-bond row were not listed");
        }
    }
}
