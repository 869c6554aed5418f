using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Fakes;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // The stock screens of 074 are plug-in view models; what they run without WPF is the cash
    // account's: the cancel of QueryStockEntrustBaseViewModel (SecuUser.BatchWithdraw), the deal
    // list of QueryStockDealBase (SecuTradeData.QueryDealInfo, GetDealInfos) and the funds of
    // QueryStockCapitalViewModel (SecuTradeData.QueryCapitalInfo, whose refusal the screen shows).
    public class StockTradeTests
    {
        private static SecuTradeData Query(Func<string, object> answer, Func<SecuTradeData, Task<Reply>> query, out Reply reply)
        {
            Reply result = null;
            var data = TradeDataTests.Run(() =>
            {
                var user = new SecuUser { FundAccount = "100074", NodeType = NodeType.UF20, InitDate = 20261214, Api = new FakeApi<ISecuApi>((method, args) => answer(method)).Api };
                var tradeData = new SecuTradeData(user);
                tradeData.CapitalInfo = new CapitalQryResponse { MoneyType = "0", EnableBalance = 5 };
                var task = query(tradeData);
                Assert.True(task.Wait(10000), "no answer");
                result = task.Result;
                return tradeData;
            });
            reply = result;
            return data;
        }

        [Fact(Skip = TradeApi.PTradeApiTests.Issue61)]
        public void ACancelOfTheChosenOrderIsCountedFromTheWithdrawAnswer()
        {
            var reply = TradeDataTests.Run(() =>
            {
                var user = new SecuUser { FundAccount = "100074", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                // Demo mode: LoadData makes the API service and trade data without starting the queries.
                PTradeCore.CoreGlobal.Global.UserConfig.SetItem("UseDemoData", true);
                try { user.LoadData(); }
                finally { PTradeCore.CoreGlobal.Global.UserConfig.Modules.RemoveAll(m => m.Key == "UseDemoData"); }
                var chosen = new WithdrawRequest(user) { EntrustNo = "74&1", EntrustProp = "0", ExchangeType = "1" };
                return TradeDataTests.Answer(user.BatchWithdraw(new List<WithdrawRequest> { chosen }));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(1, reply.Response.SuccessNum);
            Assert.Equal(0, reply.Response.FailNum);
            Assert.Single(reply.Response.Responses);
        }

        [Fact]
        public void DealRowsAreKeptOncePerFillNewestFirstAndDatedByTheTradingDay()
        {
            var deals = new List<DealQryResponse>
            {
                new DealQryResponse { EntrustNo = "9", BusinessId = "1", StockCode = "600570", StockName = "s", ExchangeType = "1" },
                new DealQryResponse { EntrustNo = "12", BusinessId = "1", StockCode = "600570", StockName = "s", ExchangeType = "1", InitDate = 20261211 },
                new DealQryResponse { EntrustNo = "9", BusinessId = "1", StockCode = "600570", StockName = "again", ExchangeType = "1" },
            };
            var data = Query(method => Task.FromResult(method == "QueryDeal" ? new Reply<DealQryResponse> { Result = deals } : new Reply<DealQryResponse>()),
                d => d.QueryDealInfo(), out var reply);

            Assert.False(reply.HasError, reply.ErrorInfo);
            var shown = data.GetDealInfos(d => true);
            Assert.Equal(new[] { "12", "9" }, shown.ConvertAll(d => d.EntrustNo));
            Assert.Equal("s", shown[1].StockName);
            Assert.Equal(20261211, shown[0].InitDate);
            Assert.Equal(20261214, shown[1].InitDate);
        }

        [Fact]
        public void TheFundsShownAreTheMainCashRecordOrElseTheSumOfTheCashRecords()
        {
            Task<Reply<CapitalQryResponse>> Rows(params CapitalQryResponse[] rows) => Task.FromResult(new Reply<CapitalQryResponse> { Result = new List<CapitalQryResponse>(rows) });

            var main = Query(m => Rows(new CapitalQryResponse { MoneyType = "1", ExchangeType = "0", EnableBalance = 7 }, new CapitalQryResponse { MoneyType = "0", ExchangeType = "0", EnableBalance = 100 }),
                d => d.QueryCapitalInfo(), out _);
            var summed = Query(m => Rows(new CapitalQryResponse { MoneyType = "0", ExchangeType = "1", EnableBalance = 30 }, new CapitalQryResponse { MoneyType = "0", ExchangeType = "2", EnableBalance = 12 }),
                d => d.QueryCapitalInfo(), out _);

            Assert.Equal(100, main.CapitalInfo.EnableBalance);
            Assert.Equal(2, main.CapitalInfos.Count);
            Assert.Equal(42, summed.CapitalInfo.EnableBalance);
        }

        [Fact]
        public void ARefusedFundsQueryHandsBackTheCountersReasonAndKeepsTheFundsShown()
        {
            var refused = new Reply<CapitalQryResponse>();
            refused.SetError(-1, "counter busy");

            var data = Query(m => Task.FromResult(refused), d => d.QueryCapitalInfo(), out var reply);

            Assert.Equal("counter busy", reply.ErrorInfo);
            Assert.Equal(5, data.CapitalInfo.EnableBalance);
        }
    }
}
