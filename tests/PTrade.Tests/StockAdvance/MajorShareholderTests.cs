using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The major-shareholder tool (018 MajorShareholderEntrustViewModel, whose code box takes only a code its
    // plan tab lists) on the shipped trade API: the plan tab (MajorShareholderPlanMgrViewModel) adds, lists
    // and deletes the account's plans, each with what its orders of the code did; the Shanghai and Shenzhen
    // tabs list the account's reduction quotas.
    public class MajorShareholderTests
    {
        [Fact]
        public void APlanIsAddedListedWithItsOrdersAndDeleted()
        {
            // An account of its own, funded for the plan's buy.
            TradeDataTests.Fund("71361", 10000);
            var secu = new SecuUser { FundAccount = "71361", ClientId = "71361", QueryRequestNum = 50, Api = new UFTApi() };
            var (added, listed, left) = TradeDataTests.Run(() =>
            {
                // As the plan tab's AddPlan, QueryPlan and DeletePlan send them, and the entrust panel its order.
                var plan = TradeDataTests.Ok(secu.Api.AddMajorShareholder(new MajorShareholderAddRequest(secu)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustBS = '1', PlanAmount = 1000, BeginDate = TradeDataTests.Today, EndDate = TradeDataTests.Today
                }));
                TradeDataTests.Ok(secu.Api.Entrust(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 300, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0" }));
                var plans = TradeDataTests.Ok(secu.Api.QueryMajorShareholder(new MajorShareholderQryRequest(secu))).Result;
                TradeDataTests.Ok(secu.Api.DeleteMajorShareholder(new MajorShareholderDeleteRequest(secu) { ExchangeType = "1", StockCode = "600000" }));
                return (plan.Response, plans, TradeDataTests.Ok(secu.Api.QueryMajorShareholder(new MajorShareholderQryRequest(secu))).Result);
            });

            var row = Assert.Single(listed);
            Assert.Equal((added.PositionStr, "600000", '1', 1000, 300, 300), (row.PositionStr, row.StockCode, row.EntrustBS, row.PlanAmount, row.OrderAmount, row.BusinessAmount));
            Assert.Empty(left);
        }

        [Fact]
        public void TheReductionTabsListTheAccountsQuotasOfEachExchange()
        {
            var secu = LoginTests.LogIn();
            var (sh, sz) = TradeDataTests.Run(() => (TradeDataTests.Ok(secu.Api.QuerySHReduction(new SHReductionQryRequest(secu))).Result,
                TradeDataTests.Ok(secu.Api.QuerySZReduction(new SZReductionQryRequest(secu))).Result));

            var row = Assert.Single(sh);
            Assert.Equal(("600000", "A000010001", 5000d, 20000d, 20000, 5000d, 20000d), (row.StockCode, row.StockAccount, row.BeginEnableQuota, row.BlockEnableQuota, row.BlockRealQuota,
                row.ReducectrlAmount, row.BlockreducectrlAmount));
            Assert.Equal(row.BeginEnableQuota - row.UsedQuota, row.RealQuota);
            Assert.Equal("000001", Assert.Single(sz).StockCode);
        }
    }
}
