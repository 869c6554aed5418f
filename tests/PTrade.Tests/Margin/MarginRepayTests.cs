using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // 033's repay panel (RepayBeltPanelViewModel, a WPF plug-in that does not load under Mono)
    // repays through the credit account's trade API: a cash repayment as PTradeApi.MarginCashReturn
    // and a return of shares as MarginSecuReturn, each of which comes back with the counter's order
    // number, or with its refusal, which the panel shows.
    public class MarginRepayTests
    {
        [Fact]
        public void ACashRepaymentIsTakenAndAShareReturnComesBackWithItsOrderNumberOrTheRefusal()
        {
            var replies = TradeDataTests.Run(() =>
            {
                var user = new CreUser { FundAccount = "200033", NodeType = NodeType.UF20, Api = new PTradeApi() };
                // The repayment pays a financed buy of the credit account 10002, filled at 600000's last price.
                var owing = new CreUser { FundAccount = "10002", NodeType = NodeType.UF20, Api = user.Api };
                TradeDataTests.Ok(user.Api.MarginEntrust(new MarginEntrustRequest(owing) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6' }));
                var cash = new MarginCashReturnRequest(owing) { MoneyType = "0", OccurBalance = 1000, EntrustBs = '1', EntrustType = '9', CashGroupProp = '1', EntrustProp = "{EntrustPropType:CASH_RETURN}" };
                MarginSecuReturnRequest Shares(int amount) => new MarginSecuReturnRequest(user) { ExchangeType = "1", StockAccount = "A200033", StockCode = "600570", EntrustAmount = amount, EntrustBs = '2', EntrustType = '9', CashGroupProp = '1', WithdrawFlag = '0', EntrustProp = "{EntrustPropType:STOCK_RETURN}" };
                return new[]
                {
                    TradeDataTests.Answer(user.Api.MarginCashReturn(cash)),
                    TradeDataTests.Answer(user.Api.MarginSecuReturn(Shares(300))),
                    TradeDataTests.Answer(user.Api.MarginSecuReturn(Shares(0))),
                };
            });

            Assert.False(replies[0].HasError, replies[0].ErrorInfo);
            Assert.Matches("^[0-9]+$", replies[0].Response.EntrustNo);
            Assert.False(replies[1].HasError, replies[1].ErrorInfo);
            Assert.False(string.IsNullOrEmpty(replies[1].Response.EntrustNo));
            Assert.True(replies[2].HasError);
            Assert.Contains("amount must be positive", replies[2].ErrorInfo);
        }

        // The panel's direct return of shares (MarginEntrustPanel.QueryMaxUnEntransAmount, a sell of STOCK_RETURN) asks what
        // is held and what the short sales owe: after a short sale of 300, 300 more is owed. The panel's buy to return (a credit
        // '7' buy) of all that is owed and 100 more returns what is owed, and only the 100 is held. Through HSCompany on the credit
        // account that LoginHelper.CreditLogin logs in on the shipped settings (UFTApi, 335512).
        [Fact]
        public void TheReturnOfSharesAsksWhatIsHeldAndWhatTheShortSalesOweWhichABuyToReturnPaysFirst()
        {
            var credit = Login.LoginTests.CreditLogIn();
            var (before, shorted, returned) = TradeDataTests.Run(() =>
            {
                Reply<MarginEntransAmountQryResponse> Ask() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(credit).QueryMarginEntransAmount(new MarginEntransAmountQryRequest(credit)
                {
                    FundAccount = credit.FundAccount, ExchangeType = "1", StockCode = "600000", EntrustBs = '2', EntrustProp = "{EntrustPropType:STOCK_RETURN}", EntrustType = '9', CashGroupProp = '1'
                }));
                MarginEntrustRequest Order(int amount, char bs) => new MarginEntrustRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = 10.5, EntrustBs = bs, EntrustProp = "0", EntrustType = '7'
                };
                var first = Ask();
                TradeDataTests.Ok(credit.Api.MarginEntrust(Order(300, '2')));
                var second = Ask();
                TradeDataTests.Ok(credit.Api.MarginEntrust(Order(second.Response.EnableReturnAmount + 100, '1')));
                return (first, second, Ask());
            });

            Assert.False(before.HasError, before.ErrorInfo);
            Assert.Equal(before.Response.EnableReturnAmount + 300, shorted.Response.EnableReturnAmount);
            Assert.True(shorted.Response.EnableAmount > 0);
            Assert.Equal((0, shorted.Response.EnableAmount + 100), (returned.Response.EnableReturnAmount, returned.Response.EnableAmount));
        }

        // 033's collateral transfer panel (CollateraTranserPanelViewModel) asks, in its default direction, a move in, what
        // the client's cash account may move of the code (HSCompany.GetCrdtAssureEnable on the same credit account, UFTApi,
        // which hands it to PTradeApi's 362920): the cash account's enable amount of its holding, none before it holds the code.
        [Fact]
        public void TheCollateralMoveInOffersWhatTheCashAccountMayMoveOfTheCode()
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
