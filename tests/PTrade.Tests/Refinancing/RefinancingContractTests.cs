using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Refinancing
{
    // 040's refinancing screens with System/EnablePTrade on, each through the call it makes against the T2
    // stand-in: the apply contracts' extension, the applies reported, the lending contracts' extension and early
    // end, and the lending screen's business codes (the shipped REF_NORMAL_INFO), code check and lendable amount.
    public class RefinancingContractTests
    {
        // QueryRefApplyCompactViewModel: an apply's contract takes an extension, which the contract list then
        // counts.
        [Fact]
        public void AnApplyContractsExtensionIsCountedInTheContractList()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var (extended, postponed) = TradeDataTests.Run(() =>
            {
                var mode = PTradeCore.CoreGlobal.Global.SystemConfig[EntrustPanel.SYS_SEC_MARGIN]["refapplymode"].Items[0].Key;
                var applied = TradeDataTests.Answer(((PTradeApi)credit.Api).RefApplySloAsync(new RefApplySloRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 200, RefTerm = 14, RefpreapplyMode = mode }));
                var contract = TradeDataTests.Answer(credit.Api.QueryRefApplyCompact(new RefApplyCompactQryRequest(credit))).Result.Single(c => c.RefpreapplyId == applied.Response.RefpreapplyId);
                var ext = TradeDataTests.Answer(credit.Api.RefApplyExt(new RefApplyExtRequest(credit) { CashcompactId = contract.CashcompactId }));
                var listed = TradeDataTests.Answer(credit.Api.QueryRefApplyCompact(new RefApplyCompactQryRequest(credit))).Result.Single(c => c.CashcompactId == contract.CashcompactId);
                return (ext, listed.PostponeTimes);
            });

            Assert.False(extended.HasError, extended.ErrorInfo);
            Assert.Matches("^[0-9]+$", extended.Response.RefpreapplyId);
            Assert.Equal(1, postponed);
        }

        // The apply screen's report tab (RefApplySloViewModel asks for RefQueryReportViewModel: QueryRefApplyEntrustViewModel)
        // lists an apply of the credit account, reported, with its amount.
        [Fact]
        public void TheApplyScreensReportTabListsAnApplyReported()
        {
            Assert.Equal(new[] { "Bribebex.PTrade.Refinancing.ViewModels.QueryRefApplyEntrustViewModel" }, Menu.Exports.ByContract["RefQueryReportViewModel"]);
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            var (applied, listed) = TradeDataTests.Run(() =>
            {
                var mode = PTradeCore.CoreGlobal.Global.SystemConfig[EntrustPanel.SYS_SEC_MARGIN]["refapplymode"].Items[0].Key;
                var apply = TradeDataTests.Ok(((PTradeApi)credit.Api).RefApplySloAsync(new RefApplySloRequest(credit) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 300, RefTerm = 14, RefpreapplyMode = mode }));
                return (apply, TradeDataTests.Ok(credit.Api.QueryRefApplyEntrust(new RefApplyEntrustQryRequest(credit))));
            });

            var row = Assert.Single(listed.Result, e => e.RefpreapplyId == applied.Response.RefpreapplyId);
            Assert.Equal(("600000", 300, "2"), (row.StockCode, row.EntrustAmount, row.RefpreapplyStatus));
        }

        // QueryRefLendCompactViewModel: a lending contract's extension confirm and early-end report each show in
        // the contract list. The extension reaches the counter with the contract's amount and an end date its
        // term away, so one of more than the contract, or of no term, is refused.
        [Fact]
        public void ALendingContractsExtensionAndEarlyEndShowInTheContractList()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var contract = TradeDataTests.Run(() =>
            {
                var lent = TradeDataTests.Answer(((PTradeApi)secu.Api).RefStkLendAsync(new RefStkLendRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, RefTerm = 7, RefbusiCode = "1" }));
                RefLendCompactQryResponse Listed() => TradeDataTests.Answer(secu.Api.QueryRefLendCompact(new RefLendCompactQryRequest(secu) { ExchangeType = "1" })).Result.Single(c => c.EntrustNo == lent.Response.EntrustNo);
                var row = Listed();
                RefExtConfirmRequest Extend(int amount, int term) => new RefExtConfirmRequest(secu) { CompactId = row.CompactId, ExchangeType = row.ExchangeType, EntrustAmount = amount, RefTerm = term, OpenDate = row.OpenDate };
                Assert.True(TradeDataTests.Answer(secu.Api.RefExtConfirm(Extend(row.CompactAmount + 1, row.RefTerm))).HasError);
                Assert.True(TradeDataTests.Answer(secu.Api.RefExtConfirm(Extend(row.CompactAmount, 0))).HasError);
                Assert.False(TradeDataTests.Answer(secu.Api.RefExtConfirm(Extend(row.CompactAmount, row.RefTerm))).HasError);
                Assert.False(TradeDataTests.Answer(secu.Api.RefAdvanceReport(new RefAdvanceReportRequest(secu) { CompactId = row.CompactId, PreendDate = 20991231, ExchangeType = row.ExchangeType })).HasError);
                return Listed();
            });

            Assert.Equal(('1', '1'), (contract.PostponeStatus, contract.PreendStatus));
        }

        // RefStkLendEntrustViewModel (a WPF type, followed through its code): as it opens (InitialEntrustProps) it
        // offers the shipped business codes its filter lets through; its code check names a stock of the counter,
        // and its lendable amount is what the account may sell of it.
        [Fact]
        public void TheLendingScreenOffersTheShippedCodesAndChecksTheStock()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var (codes, stock, lendable) = TradeDataTests.Run(() =>
            {
                var offered = PTradeCore.CoreGlobal.Global.SystemConfig["REF_NORMAL_INFO"]["CONTENT"].Items.Where(t => "01245".Contains(t.Key)).Select(t => t.Key).ToList();
                var api = (PTradeApi)secu.Api;
                return (offered, TradeDataTests.Answer(api.RefStockCodeConfirm(new RefcodeCheckRequest(secu) { ExchangeType = "1", StockCode = "600000" })),
                    TradeDataTests.Answer(api.QueryRefLendAmount(new RefLendAmountQryRequest(secu) { ExchangeType = "1", StockCode = "600000" })));
            });

            Assert.Equal(new[] { "1", "2" }, codes);
            Assert.False(stock.HasError, stock.ErrorInfo);
            Assert.Equal("沪市示例", stock.Response.StockName);
            Assert.False(lendable.HasError, lendable.ErrorInfo);
            Assert.True(lendable.Response.EnableAmount > 0);
        }
    }
}
