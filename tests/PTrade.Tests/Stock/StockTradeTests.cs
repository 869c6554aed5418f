using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // The stock screens of 074 are plug-in view models; what they run without WPF is the cash
    // account's: the cancel of QueryStockEntrustBaseViewModel (SecuUser.BatchWithdraw), the deal
    // list of QueryStockDealBase (SecuTradeData.QueryDealInfo, GetDealInfos) and the funds of
    // QueryStockCapitalViewModel (SecuTradeData.QueryCapitalInfo, whose refusal the screen shows),
    // through the trade API and the T2 stand-in.
    public class StockTradeTests
    {
        [Fact]
        public void ACancelOfTheChosenOrderIsCountedFromTheWithdrawAnswer()
        {
            var reply = TradeDataTests.Run(() =>
            {
                var user = new SecuUser { FundAccount = "100074", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                // Demo mode: LoadData makes the API service and trade data without starting the queries.
                PTradeCore.CoreGlobal.Global.UserConfig.SetItem("UseDemoData", true);
                try { user.LoadData(); }
                finally { PTradeCore.CoreGlobal.Global.UserConfig.Modules.RemoveAll(m => m.Key == "UseDemoData"); }
                // A buy below 600000's last price stays reported (the account funded by a transfer in).
                TradeDataTests.Fund("100074", 1000);
                var sent = TradeDataTests.Answer(user.BatchEntrust(new List<EntrustRequest>
                {
                    new EntrustRequest(user) { ExchangeType = "1", StockAccount = "A100074", StockCode = "600000", EntrustBs = EntrustBs.Buy, EntrustPrice = 10.0, EntrustAmount = 100, EntrustProp = "0" }
                }));
                var chosen = new WithdrawRequest(user) { EntrustNo = Assert.Single(sent.Response.Responses).EntrustNo, EntrustProp = "0", ExchangeType = "1" };
                return TradeDataTests.Answer(user.BatchWithdraw(new List<WithdrawRequest> { chosen }));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(1, reply.Response.SuccessNum);
            Assert.Equal(0, reply.Response.FailNum);
            Assert.Single(reply.Response.Responses);
        }

        // Two buys of the logged-in account that fill at the stand-in (600000 at its last price).
        [Fact]
        public void TheCountersFillsAreShownNewestFirstAndDatedByTheTradingDay()
        {
            var secu = Login.LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            string Buy() => TradeDataTests.Run(() => TradeDataTests.Answer(secu.Api.Entrust(new EntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
            }))).Response.EntrustNo;
            var first = Buy();
            var second = Buy();
            var reply = TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryDealInfo()));

            Assert.False(reply.HasError, reply.ErrorInfo);
            var shown = data.GetDealInfos(d => d.EntrustNo == first || d.EntrustNo == second);
            Assert.Equal(new[] { second, first }, shown.ConvertAll(d => d.EntrustNo));
            Assert.All(shown, d => Assert.Equal(secu.InitDate, d.InitDate));
        }

        // A funds query that names no account is refused by the counter (the stand-in).
        [Fact]
        public void ARefusedFundsQueryHandsBackTheCountersReasonAndKeepsTheFundsShown()
        {
            Reply reply = null;
            var data = TradeDataTests.Run(() =>
            {
                var tradeData = new SecuTradeData(new SecuUser { FundAccount = "", NodeType = NodeType.UF20, Api = new UFTApi() });
                tradeData.CapitalInfo = new CapitalQryResponse { MoneyType = "0", EnableBalance = 5 };
                reply = TradeDataTests.Query(() => tradeData.QueryCapitalInfo());
                return tradeData;
            });

            Assert.Contains("names no fund account", reply.ErrorInfo);
            Assert.Equal(5, data.CapitalInfo.EnableBalance);
        }

        // The order panels check each code they are given (028 EntrustPanel.OnQuoteCodeSelected: CheckStockCode
        // through the account's company, then RiskStockNoticeCheck, a plug-in Mono cannot load, which looks the
        // code's risk up among the login's risk prompts): 900901 of the data file is of stock type e, whose
        // prompt is of risk type 'e'.
        [Fact]
        public void TheCodeCheckOfARiskWarnedCodeFindsItsRiskNotice()
        {
            var secu = Login.LoginTests.LogIn();
            TradeApi.OrderReturnsTests.Until(() => secu.TradeData.TradeDataInitialized, "the trade data were not loaded");
            var check = TradeDataTests.Call(() => CompanyService.Instance.GetCompany(secu).GetStockInfo(new InputConfirmRequest(secu) { ExchangeType = "1", StockCode = "900901", EntrustProp = "0" }));

            Assert.False(check.HasError, check.ErrorInfo);
            Assert.Equal("e", check.Response.StockType);
            Assert.True(PTradeCore.CoreGlobal.Global.RiskStockNoticeDic.ContainsKey('e'));
        }

        // The money-market panel's purchase (StockEntrustViewModel.MoneyMarketFund): its enable balance is the enable buy at
        // 0.01 (QueryEnableBuy, entrust property "0I"), a ratio button fills a share of it, and the order sends the amount
        // times 100 at 0.01 (SecuUser.BatchETFApply), which the funds must pay (given back after, for the other tests of 10001).
        [Fact]
        public void AMoneyMarketPurchaseAtAQuarterOfTheEnableBalanceIsTaken()
        {
            var secu = Login.LoginTests.LogIn();
            var enable = TradeDataTests.Call(() => secu.Api.QueryEnableBuy(new EnableBuyQryRequest(secu) { ExchangeType = "1", StockCode = "511880", EntrustPrice = 0.01, EntrustProp = "0I", EntrustBs = '1' }));
            Assert.False(enable.HasError, enable.ErrorInfo);
            int quarter = enable.Response.EnableBuyAmount / 4 / 100 * 100;

            var sent = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchETFApply(new List<ETFApplyRequest>
            {
                new ETFApplyRequest(secu) { ExchangeType = "1", EntrustBs = '1', StockCode = "511880", EntrustPrice = 0.01, EntrustAmount = quarter * 100, EntrustProp = "0I" }
            })));
            if (!sent.HasError) TradeDataTests.Fund(secu.FundAccount, quarter);

            Assert.True(quarter > 0);
            Assert.Equal((1, ""), (sent.Response.SuccessNum, sent.ErrorInfo ?? ""));
        }
    }
}
