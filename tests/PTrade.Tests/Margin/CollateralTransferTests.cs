using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // 033's collateral transfer panel (CollateraTranserPanelViewModel, a WPF plug-in) asks, in its default
    // direction, a move in, what the client's cash account may move of the code, through HSCompany on the credit
    // user that LoginHelper.CreditLogin logs in (UFTApi, which hands it to PTradeApi): the cash account's enable
    // amount of its holding, none before it holds the code.
    public class CollateralTransferTests
    {
        [Fact]
        public void TheMoveInOffersWhatTheCashAccountMayMoveOfTheCode()
        {
            var credit = Login.LoginTests.CreditLogIn();
            // A cash account of its own, funded for a buy.
            TradeDataTests.Fund("71363", 300 * 10.5);
            var secu = new SecuUser { FundAccount = "71363", ClientId = "71363", QueryRequestNum = 50, Api = new UFTApi() };
            var (before, after) = TradeDataTests.Run(() =>
            {
                int? MoveIn() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(credit).GetCrdtAssureEnable(
                    new CrdtAssureEnableRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustBs = '1' }, secu, "A71363"));
                var none = MoveIn();
                TradeDataTests.Ok(secu.Api.Entrust(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 300, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0" }));
                return (none, MoveIn());
            });

            Assert.Equal(new int?[] { 0, 300 }, new[] { before, after });
        }
    }
}
