using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Refinancing
{
    // 040 with System/EnablePTrade on: the apply screen (RefApplySloEntrustViewModel) sends the
    // credit user's apply, the lending screen the securities user's lending order, and the contract
    // queries (QueryRefApplyCompactViewModel, QueryRefLendCompactViewModel) list what the counter keeps,
    // a lending with the term it was sent with.
    public class RefinancingPTradeTests
    {
        [Fact]
        public void AnApplyAndALendingOrderAreListedAsContractsAndNoneOfNoAmountIsTaken()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var secu = Login.LoginTests.LogInOnPTrade();
            var (apply, none, applies, lend, contracts) = TradeDataTests.Run(() =>
            {
                var api = (PTradeApi)credit.Api;
                // The apply screen's mode: the first that the shipped settings list (InitialEntrustProps).
                var mode = PTradeCore.CoreGlobal.Global.SystemConfig[EntrustPanel.SYS_SEC_MARGIN]["refapplymode"].Items[0].Key;
                var applied = TradeDataTests.Answer(api.RefApplySloAsync(new RefApplySloRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 500, RefTerm = 14, RefpreapplyMode = mode }));
                var refused = TradeDataTests.Answer(api.RefApplySloAsync(new RefApplySloRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 0, RefTerm = 14, RefpreapplyMode = mode }));
                var listed = TradeDataTests.Answer(api.QueryRefApplyCompact(new RefApplyCompactQryRequest(credit)));
                var lent = TradeDataTests.Answer(((PTradeApi)secu.Api).RefStkLendAsync(new RefStkLendRequest(secu) { ExchangeType = "2", StockCode = "000001", EntrustAmount = 300, RefTerm = 7, RefbusiCode = "171301" }));
                return (applied, refused, listed, lent, TradeDataTests.Answer(secu.Api.QueryRefLendCompact(new RefLendCompactQryRequest(secu) { ExchangeType = "2" })));
            });

            Assert.False(apply.HasError, apply.ErrorInfo);
            Assert.Matches("^[0-9]+$", apply.Response.RefpreapplyId);
            Assert.True(none.HasError);
            Assert.False(applies.HasError, applies.ErrorInfo);
            var applied = Assert.Single(applies.Result, c => c.RefpreapplyId == apply.Response.RefpreapplyId);
            Assert.Equal(("600000", 500), (applied.StockCode, applied.CompactAmount));
            Assert.False(lend.HasError, lend.ErrorInfo);
            Assert.False(contracts.HasError, contracts.ErrorInfo);
            var contract = Assert.Single(contracts.Result, c => c.EntrustNo == lend.Response.EntrustNo);
            Assert.Equal(("000001", 300, 7), (contract.StockCode, contract.CompactAmount, contract.RefTerm));
        }

        // The apply screen's enable amount of the code it checked (UpdateEnableAmount: QueryRefApplyAmount's
        // HighAmount) is what the lending screen's orders lent of it less what the applies took.
        [Fact]
        public void TheApplyScreensEnableAmountIsWhatTheLendingsLent()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var secu = Login.LoginTests.LogInOnPTrade();
            TradeDataTests.Run(() =>
            {
                var lender = (PTradeApi)secu.Api;
                var mode = PTradeCore.CoreGlobal.Global.SystemConfig[EntrustPanel.SYS_SEC_MARGIN]["refapplymode"].Items[0].Key;
                int Enable() => TradeDataTests.Ok(((PTradeApi)credit.Api).QueryRefApplyAmount(new RefApplyAmountQryRequest(credit) { ExchangeType = "2", StockCode = "000001", RefpreapplyMode = mode })).Response.HighAmount;
                Reply<RefStkLendResponse> Lend(int amount) => TradeDataTests.Answer(lender.RefStkLendAsync(new RefStkLendRequest(secu) { ExchangeType = "2", StockCode = "000001", EntrustAmount = amount, RefTerm = 7, RefbusiCode = "171301" }));
                var before = Enable();
                Assert.False(Lend(200).HasError);
                Assert.Equal(before + 200, Enable());
                return 0;
            });
        }
    }
}
