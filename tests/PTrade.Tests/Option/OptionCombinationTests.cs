using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // 023's combination, combined exercise, order panel and profit-and-loss screens of the option account
    // that LoginHelper.OptionLogin logs in (OptionPTradeApi, 10003 at the T2 stand-in), each through the call
    // the screen makes; the legs are bought first as the order panel buys (they fill at the last price).
    public class OptionCombinationTests
    {
        private static T Run<T>(Func<OptionUser, T> job)
        {
            var option = Login.LoginTests.OptionLogIn();
            return Infrastructure.TradeDataTests.Run(() => job(option));
        }

        private static void Buy(OptionUser option, string code, double price, int amount)
        {
            var order = Infrastructure.TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = code, EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = amount, EntrustPrice = price, EntrustProp = "0"
            } }));
            Assert.Equal(1, order.Response.SuccessNum);
        }

        // The order panel's enable amount (RefreshEnableAmount through HSCompany and OptionApiService): a buy
        // of as many lots as the funds pay for; the profit-and-loss query of the day (TradeQueryPNLViewModel)
        // lists the position bought, long, at its cost.
        [Fact]
        public void TheEnableAmountIsWhatTheFundsBuyAndTheDaysPositionShowsItsProfitAndLoss()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (enable, pnl) = Run(option =>
            {
                var amount = (Reply<OptionQryEnAmountResponse>)Infrastructure.TradeDataTests.Answer(CompanyService.Instance.GetCompany(option).QueryOptionEnableAmount(new OptionQryEnAmountRequest(option)
                {
                    ExchangeType = "1", OptionCode = "10004002", EntrustPrice = 0.08, EntrustBS = '1', EntrustOC = 'O'
                }));
                Buy(option, "10004002", 0.08, 1);
                var query = (Reply<OptionSettleProfitQueryResponse>)Infrastructure.TradeDataTests.Answer(option.OptionTradeQuery(new OptionSettleProfitQueryRequest(option)
                {
                    BeginDate = today, EndDate = today, TPageParam = new TPageParam { PageNo = 1, PageSize = 20 }
                }));
                return (amount, query);
            });

            Assert.False(enable.HasError, enable.ErrorInfo);
            Assert.True(enable.Response.EnableAmount > 0);
            Assert.False(pnl.HasError, pnl.ErrorInfo);
            var row = Assert.Single(pnl.Response.data, d => d.OptionCode == "10004002");
            Assert.Equal(('1', 0.08), (row.EntrustBs, row.OpenAvgPrice));
            Assert.True(row.PositionQty >= 1);
        }

        // The combination panel's code check gives what the legs hold free; its order makes a combination,
        // which the split tab lists and the order flow shows; a split takes part of it back.
        [Fact]
        public void TwoLegsHeldMakeACombinationThatIsListedAndSplit()
        {
            var (free, held, flow, left) = Run(option =>
            {
                Buy(option, "10004001", 0.12, 2);
                Buy(option, "10004002", 0.08, 2);
                OptionCombEntrustCodeEnterRequest Check(char bs, string id = "") => new OptionCombEntrustCodeEnterRequest(option)
                {
                    ExchangeType = "1", OptCombCode = "CNSJC", OptCombId = id, CombBS = bs, FirstOptionCode = "10004001", FirstOptHoldType = '0', SecondOptionCode = "10004002", SecondOptHoldType = '0'
                };
                OptionCombEntrustRequest Order(char bs, long amount, string id = "") => new OptionCombEntrustRequest(option)
                {
                    ExchangeType = "1", OptCombCode = "CNSJC", OptCombId = id, CombBS = bs, FirstOptionCode = "10004001", FirstOptHoldType = '0', SecondOptionCode = "10004002",
                    SecondOptHoldType = '0', EntrustAmount = (int)amount
                };
                int enable = Infrastructure.TradeDataTests.Ok(option.Api.OptionCombEntrustCodeEnter(Check('1'))).Response.EnableAmount;
                var made = Infrastructure.TradeDataTests.Ok(option.Api.OptionCombEntrust(Order('1', 2)));
                var combs = Infrastructure.TradeDataTests.Ok(option.Api.QueryOpitonCombHold(new OptionQryCombHoldRequest(option))).Result;
                var id = combs.Single(c => c.OptCombId == made.Response.OptCombId).OptCombId;
                Infrastructure.TradeDataTests.Ok(option.Api.OptionCombEntrust(Order('2', 1, id)));
                var orders = Infrastructure.TradeDataTests.Ok(option.Api.QueryOpitonCombEntrustFlow(new OptionQryCombEntrustFlowRequest(option))).Result;
                return (enable, combs.Single(c => c.OptCombId == id).TdPosiQty, orders.Count(o => o.OptCombId == id),
                    Infrastructure.TradeDataTests.Ok(option.Api.OptionCombEntrustCodeEnter(Check('2', id))).Response.EnableAmount);
            });

            Assert.True(free >= 2);
            Assert.Equal((2, 2, 1), (held, flow, left));
        }

        // The combined exercise panel's check gives what both long legs hold free, its order is kept, and the
        // exercise flow (QueryOptionCombExerciseFlowViewModel through HSCompany) lists it.
        [Fact]
        public void ACombinedExerciseIsListedInTheExerciseFlow()
        {
            var (free, flow) = Run(option =>
            {
                Buy(option, "10004001", 0.12, 1);
                Buy(option, "10004002", 0.08, 1);
                var company = CompanyService.Instance.GetCompany(option);
                int enable = Infrastructure.TradeDataTests.Ok(company.OptionCombExerciseCodeEnter(new OptionCombExerciseCodeEnterRequest(option) { ExchangeType = "1", FirstOptionCode = "10004001", SecondOptionCode = "10004002" })).Response.EnableAmount;
                var batch = Infrastructure.TradeDataTests.Ok(option.Api.OptionCombExercise(new OptionCombExerciseRequest(option) { ExchangeType = "1", FirstOptionCode = "10004001", SecondOptionCode = "10004002", EntrustAmount = 1 })).Response.BatchNo;
                var listed = (Reply<OptionQryCombExerciseFlowResponse>)Infrastructure.TradeDataTests.Answer(company.QueryOpitonCombExerciseFlow());
                return (enable, listed.Result.Single(e => e.OptCombId == batch.ToString()).BusinessAmount);
            });

            Assert.True(free >= 1);
            Assert.Equal(1, flow);
        }
    }
}
