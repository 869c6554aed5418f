using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // The margin screens of 033 are plug-in view models; what they run without WPF is the credit
    // account's: MarginEntrustPanel.Entrust sends every order kind through PTradeApi.MarginEntrust,
    // the financing buy and short sell panels send split orders through CreUser.BatchEntrust,
    // QueryMarginEntrustViewModel cancels through CreUser.BatchWithdraw and lists the rows that
    // CreTradeData.QueryEntrustInfo keeps, showing a refused query's reason, through the trade API
    // and the T2 stand-in.
    public class MarginTradeTests
    {
        // Through the credit account that LoginHelper.CreditLogin logs in on the shipped settings
        // (UFTApi), against the stand-in's account 10002: a financing buy at 600000's last price
        // fills and is listed among the deals, a split one below it stays reported and is cancelled
        // by the number its answer gave, and the repayments are taken with their numbers.
        [Fact]
        public void AMarginOrderOfTheLoggedInCreditAccountIsCancelledRepaidWithANumberAndItsFillListed()
        {
            var credit = Login.LoginTests.CreditLogIn();
            MarginEntrustRequest Buy(double price) => new MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 200, EntrustPrice = price, EntrustBs = '1', EntrustProp = "0", EntrustType = '6'
            };
            var order = TradeDataTests.Run(() => TradeDataTests.Answer(credit.Api.MarginEntrust(Buy(10.5))));
            var open = TradeDataTests.Run(() => TradeDataTests.Answer(credit.BatchEntrust(new List<MarginEntrustRequest> { Buy(10.0) })));
            var key = Assert.Single(open.Response.Responses).EntrustNo;
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(credit.BatchWithdraw(new List<MarginWithdrawRequest> { new MarginWithdrawRequest(credit) { EntrustNo = key, ExchangeType = "1" } })));
            // The repay panel's two repayments: cash and shares.
            var cash = TradeDataTests.Run(() => TradeDataTests.Answer(credit.Api.MarginCashReturn(new MarginCashReturnRequest(credit) { MoneyType = "0", OccurBalance = 1000 })));
            var repay = TradeDataTests.Run(() => TradeDataTests.Answer(credit.Api.MarginSecuReturn(new MarginSecuReturnRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100 })));
            var data = (CreTradeData)credit.TradeData;
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            var deals = TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryDealInfo()));

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Equal((1, ""), (cancel.Response.SuccessNum, cancel.ErrorInfo ?? ""));
            Assert.False(cash.HasError, cash.ErrorInfo);
            Assert.Matches("^[0-9]+$", cash.Response.EntrustNo);
            Assert.False(repay.HasError, repay.ErrorInfo);
            Assert.Matches("^[0-9]+$", repay.Response.EntrustNo);
            var shown = data.EntrustDictionary[order.Response.EntrustNo];
            Assert.Equal(('8', '6', 200), (shown.EntrustStatus, shown.EntrustType, shown.BusinessAmount));
            Assert.Equal('6', data.EntrustDictionary[key].EntrustStatus);
            Assert.False(deals.HasError, deals.ErrorInfo);
            Assert.Contains(data.GetDealInfos(d => true), d => d.EntrustNo == order.Response.EntrustNo && d.BusinessAmount == 200 && d.BusinessPrice == 10.5);
        }

        // The margin order panels' code check (MarginEntrustPanel.CheckStockCode through HSCompany.GetMarglorneVexInfo),
        // whose refusal clears the code, on the shipped settings (UFTApi, 335000) and with PTrade on (362823).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheMarginPanelsCodeCheckGivesTheCodesNameAndPrices(bool ptrade)
        {
            var credit = ptrade ? Login.LoginTests.CreditLogInOnPTrade() : Login.LoginTests.CreditLogIn();
            var reply = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(credit).GetMarglorneVexInfo(new SecuCodeEnterRequest(credit)
            {
                EntrustProp = "0", AssetProp = credit.AssetProp, StockCode = "600000", EntrustBs = '1', ExchangeType = "1", CashGroupProp = '1', EntrustType = '6'
            })));

            Assert.False(reply.HasError, reply.ErrorInfo);
            // 600000 at the stand-in: last price 10.50, limits a tenth either side.
            Assert.Equal(("600000", "沪市示例", 10.5, 11.55, 9.45), (reply.Response.StockCode, reply.Response.StockName, reply.Response.LastPrice, reply.Response.UpPrice, reply.Response.DownPrice));
        }

        // UrgentTradeViewModel's cash-group tab (QueryCashGroupViewModel) asks for the credit orders of cash group '2', on
        // the shipped settings (UFTApi) and with PTrade on: of two orders of its own, it lists the one the panel sent in
        // that group, which comes back with it, and not the one of the common group.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheCashGroupTabListsTheOrdersSentInCashGroupTwoOnly(bool ptrade)
        {
            var credit = ptrade ? Login.LoginTests.CreditLogInOnPTrade() : Login.LoginTests.CreditLogIn();
            string Sent(char group) => TradeDataTests.Run(() => TradeDataTests.Ok(credit.Api.MarginEntrust(new MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.0, EntrustBs = '1', EntrustProp = "0", EntrustType = '6', CashGroupProp = group
            }))).Response.EntrustNo;
            string grouped = Sent('2'), common = Sent('1');

            var listed = TradeDataTests.Run(() => TradeDataTests.Ok(credit.Api.QueryMarginEntrust(new MarginEntrustQryRequest(credit) { CashGroupProp = '2' }))).Result;
            Assert.Equal('2', Assert.Single(listed, o => o.EntrustNo == grouped).CashGroupProp);
            Assert.DoesNotContain(listed, o => o.EntrustNo == common || o.CashGroupProp != '2');
        }

        [Fact]
        public void AMarginOrderIsPackedWithAValueForEveryFieldAndRecordedAsSent()
        {
            MarginEntrustQryResponse recorded = null;
            OnEntrustReply record = (reply, joined) => { if (reply is MarginEntrustQryResponse m && m.FundAccount == "200033") recorded = m; };
            UfxCallback.OnEntrustReply += record;
            Reply<EntrustResponse> answer;
            try
            {
                answer = TradeDataTests.Run(() =>
                {
                    var user = new CreUser { FundAccount = "200033", NodeType = NodeType.UF20, Api = new PTradeApi() };
                    var order = new MarginEntrustRequest(user) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 200, EntrustPrice = 12.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6', CashGroupProp = '1' };
                    return TradeDataTests.Answer(user.Api.MarginEntrust(order));
                });
            }
            finally
            {
                UfxCallback.OnEntrustReply -= record;
            }

            Assert.False(answer.HasError, answer.ErrorInfo);
            Assert.NotNull(recorded);
            Assert.Equal(answer.Response.EntrustNo, recorded.EntrustNo);
            Assert.EndsWith("&1", recorded.EntrustNo);
            Assert.Equal('0', recorded.EntrustStatus);
            Assert.Equal('6', recorded.EntrustType);
            Assert.Equal(200, recorded.EntrustAmount);
        }

        [Fact]
        public void ASplitMarginOrderCountsEachChildAndNamesTheOneTheCounterRefused()
        {
            var reply = TradeDataTests.Run(() =>
            {
                var user = new CreUser { FundAccount = "200033", NodeType = NodeType.UF20, Api = new PTradeApi() };
                MarginEntrustRequest Child(int amount) => new MarginEntrustRequest(user) { ExchangeType = "1", StockCode = "600000", EntrustAmount = amount, EntrustPrice = 12.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6' };
                return TradeDataTests.Answer(user.BatchEntrust(new List<MarginEntrustRequest> { Child(100), Child(0) }));
            });

            Assert.Equal(1, reply.Response.SuccessNum);
            Assert.Equal(1, reply.Response.FailNum);
            Assert.Contains("600000*0", reply.ErrorInfo);
        }

        [Fact]
        public void AMarginCancelTakesThePropertyTypeAndSideOfTheHeldOrder()
        {
            MarginWithdrawRequest cancel = null;
            var reply = TradeDataTests.Run(() =>
            {
                var user = new CreUser { FundAccount = "10002", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                var data = new CreTradeData(user);
                typeof(CreUser).GetProperty(nameof(CreUser.TradeData)).SetValue(user, data);
                // A sell to repay of 600000, which 10002 holds, above its last price stays reported.
                var sent = TradeDataTests.Answer(user.BatchEntrust(new List<MarginEntrustRequest>
                {
                    new MarginEntrustRequest(user) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 12.5, EntrustBs = '2', EntrustProp = "0", EntrustType = '6' }
                }));
                var no = Assert.Single(sent.Response.Responses).EntrustNo;
                data.EntrustDictionary[no] = new MarginEntrustQryResponse { EntrustNo = no, EntrustProp = "0", EntrustType = '6', EntrustBS = '2' };
                cancel = new MarginWithdrawRequest(user) { EntrustNo = no, ExchangeType = "1" };
                return TradeDataTests.Answer(user.BatchWithdraw(new List<MarginWithdrawRequest> { cancel }));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(1, reply.Response.SuccessNum);
            Assert.Equal("0", cancel.EntrustProp);
            Assert.Equal('6', cancel.EntrustType);
            Assert.Equal('2', cancel.EntrustBS);
        }

        // 033's order list cancels a row (QueryMarginEntrustViewModel.WithdrawCompany, WPF) through HSCompany.MarginWithdraw;
        // with PTrade on (PTradeApi's 362311), whose rows are keyed "number&exchange": the open collateral buy is cancelled,
        // its row once, '6' with its 100 withdrawn, and a second cancel of it is refused.
        [Fact]
        public void WithPTradeOnTheOrderListsCancelWithdrawsTheOpenCreditRowOnce()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var data = (CreTradeData)credit.TradeData;
            var (no, first, second) = TradeDataTests.Run(() =>
            {
                var order = TradeDataTests.Ok(credit.Api.MarginEntrust(new MarginEntrustRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.0, EntrustBs = '1', EntrustProp = "0", EntrustType = '0'
                })).Response.EntrustNo;
                TradeDataTests.Query(() => data.QueryEntrustInfo());
                var row = data.EntrustDictionary[order];
                Reply Cancel() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(credit).MarginWithdraw(new MarginWithdrawRequest(credit)
                {
                    EntrustNo = row.EntrustNo, AssetProp = credit.AssetProp, ExchangeType = row.ExchangeType, EntrustProp = row.EntrustProp, EntrustType = row.EntrustType, EntrustBS = row.EntrustBS
                }));
                var cancelled = Cancel();
                TradeDataTests.Query(() => data.QueryEntrustInfo());
                return (order, cancelled, Cancel());
            });

            Assert.False(first.HasError, first.ErrorInfo);
            var shown = Assert.Single(data.GetEntrustInfos(e => e.EntrustNo.Split('&')[0] == no.Split('&')[0]));
            Assert.Equal((no, '6', 100), (shown.EntrustNo, shown.EntrustStatus, shown.WithdrawAmount));
            Assert.Contains("no longer open", second.ErrorInfo);
        }

        [Fact]
        public void ACreditOrderQueryUpdatesTheShownRowsInPlaceAndTheCancellableFilterFollowsTheStatus()
        {
            var credit = Login.LoginTests.CreditLogIn();
            // The logged-in credit user's kind of trade data, made afresh so that the user's own refresh
            // does not answer the query in between.
            var data = TradeDataTests.Run(() => new CreTradeData(credit));
            // A collateral buy below 600000's last price stays reported at the stand-in.
            var order = TradeDataTests.Run(() => TradeDataTests.Answer(credit.Api.MarginEntrust(new MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.0, EntrustBs = '1', EntrustProp = "0", EntrustType = '0'
            }))).Response.EntrustNo;
            var shown = new MarginEntrustQryResponse { EntrustNo = order, StockName = "s", EntrustStatus = '0' };
            data.EntrustDictionary[order] = shown;
            var reply = TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Same(shown, data.EntrustDictionary[order]);
            Assert.Equal('2', shown.EntrustStatus);
            Assert.Contains(data.GetEntrustInfos(e => e.CanCancel), e => e.EntrustNo == order);
        }

        // A credit order query that names no account is refused by the counter (the stand-in).
        [Fact]
        public void ARefusedCreditOrderQueryHandsBackTheCountersReasonAndKeepsTheRows()
        {
            Reply reply = null;
            var data = TradeDataTests.Run(() =>
            {
                var tradeData = new CreTradeData(new CreUser { FundAccount = "", NodeType = NodeType.UF20, Api = new UFTApi() });
                tradeData.EntrustDictionary["5"] = new MarginEntrustQryResponse { EntrustNo = "5", StockName = "s" };
                reply = TradeDataTests.Query(() => tradeData.QueryEntrustInfo());
                return tradeData;
            });

            Assert.Contains("names no fund account", reply.ErrorInfo);
            Assert.True(data.EntrustDictionary.ContainsKey("5"));
        }
    }
}
