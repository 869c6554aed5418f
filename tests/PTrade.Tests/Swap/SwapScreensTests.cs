using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.OTCSwap;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Swap
{
    // The return swap's un-split screen and the OTC swap's add-contract dialog, each through the call it makes
    // for the stand-in's swap account 10005.
    public class SwapScreensTests
    {
        // ReturnSwapUnSplitQryViewModel: a filled order of the swap account's own contract, which the data file's
        // contract 1000501 is held under, is among its un-split deals, to be split to that one contract.
        [Fact]
        public void AFilledOrderOfAContractOthersAreHeldUnderIsAnUnSplitDeal()
        {
            var (order, deals, unsplit) = SwapOrderTests.AsSwapUser(swap =>
            {
                var entrust = Infrastructure.TradeDataTests.Ok(swap.Api.SwapSecuEntrust(new SwapSecuEntrustRequest(swap)
                {
                    SecurityCode = "600000", ExchangeType = "1", OrderSide = 1, OrderType = 0, EntrustAmount = 100, EntrustPrice = 10.5
                }));
                return (entrust, Infrastructure.TradeDataTests.Ok(swap.Api.QuerySwapDeal(new SwapDealQryRequest(swap))),
                    Infrastructure.TradeDataTests.Ok(swap.Api.QuerySwapUnSplit(new SwapUnSplitQryRequest(swap))));
            });

            var deal = Assert.Single(deals.Result, d => d.OrderId == order.Response.OrderId);
            var row = Assert.Single(unsplit.Result, u => u.SplitId == deal.BusinessId);
            Assert.Equal(("10005", "600000", 100, 10.5, 1), (row.ParentContractId, row.SecurityCode, row.TotalBusinessAmount, row.BusinessPrice, row.SplitCount));
        }

        // The return swap screen's margin tab (ReturnSwapViewModel asks for BackFundsFundsPanelViewModel:
        // SwapOptiPrePayQryViewModel) asks each contract's prepaid balance on the trade day: the row it lists names
        // the contract and its client as the contract list does, and the day, with a balance.
        [Fact]
        public void TheMarginTabsRowNamesTheContractTheClientAndTheDay()
        {
            Assert.Equal(new[] { "Bribebex.PTrade.Swap.ViewModels.SwapOptiPrePayQryViewModel" }, Menu.Exports.ByContract["BackFundsFundsPanelViewModel"]);
            var (day, contract, row) = SwapOrderTests.AsSwapUser(swap =>
            {
                var first = Infrastructure.TradeDataTests.Ok(swap.Api.QuerySwapContract(new SwapContractQryRequest(swap))).Result.First();
                return (swap.InitDate, first, Infrastructure.TradeDataTests.Ok(swap.Api.SwapOptiPrePayQry(new SwapOptiPrePayQryRequest(swap) { ContractId = first.ContractId, ValueDate = swap.InitDate })).Result.Single());
            });

            Assert.Equal((contract.ContractId, contract.ClientId, contract.ClientName, day), (row.ContractId, row.ClientId, row.ClientName, row.ValueDate));
            Assert.True(row.PrePayBalance > 0);
        }

        // ApplyAssetViewModel's applies to the first card it offers (OTCSwapService.InitialBankCardInfos): 5000 in and 3000 out
        // are listed by QueryOTCAssetApplyViewModel's query of the day.
        [Fact]
        public void TheFundAppliesInAndOutAreListed()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (applied, listed) = OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                var user = (OTCSwapUser)CoreGlobal.Global.OTCSwapUser;
                var card = Infrastructure.TradeDataTests.Answer(new OTCSwapService().InitialBankCardInfos()).First();
                Reply<OTCSwapOutBalanceApplyResponse> Out(double balance) => Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapOutBalanceApply(new OTCSwapOutBalanceApplyRequest(user)
                {
                    BankAccount = card.BankAccount, BankAccountName = card.BankAccountName, SettleDate = today, OccurBalance = balance
                }));
                var into = Infrastructure.TradeDataTests.Ok(user.Api.OTCSwapInBalanceApply(new OTCSwapInBalanceApplyRequest(user)
                {
                    BankAccount = card.BankAccount, BankAccountName = card.BankAccountName, OccurBalance = 5000
                }));
                var outOf = Out(3000);
                return (new[] { into.Response.AllotNo, outOf.Response.AllotNo },
                    Infrastructure.TradeDataTests.Ok(user.Api.OTCSwapBalanceApplyQry(new OTCSwapBalanceApplyQryRequest(user) { BeginDate = today, EndDate = today })));
            });

            Assert.Equal(new[] { 5000d, 3000d }, applied.Select(no => Assert.Single(listed.Result, a => a.AllotNo == no).OccurBalance));
        }

        // 合约明细's stop (StopContractApplyViewModel, whose amount is the contract's available amount until changed): a stop
        // of 40000 of a contract of 100000, signed as the add-contract panel signs one, is listed by
        // QueryOTCContractApplyStatusViewModel's query of the day, and the contract list then leaves 60000 to stop.
        [Fact]
        public void AContractStopIsListedAndLeavesTheRestToStop()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (available, stopped, listed, left) = OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                var user = (OTCSwapUser)CoreGlobal.Global.OTCSwapUser;
                var signed = Infrastructure.TradeDataTests.Ok(user.Api.OTCSwapContractSign(new OTCSwapContractSignRequest(user)
                {
                    OptExchangeType = '1', OptUnderlyCode = "600000", OccurBalance = 1000000, OccurAmount = 100000, EquityPosition = '1'
                })).Response.ConfirmArchiveNo;
                var service = new OTCSwapService();
                OTCSwapContractQryResponse Contract()
                {
                    Assert.True(service.RefreshContractInfos().Wait(20000), "no answer");
                    return service.ContractInfos.Single(c => c.SwapcompactNo == signed);
                }
                var contract = Contract();
                Reply<OTCSwapContractStopApplyResponse> Stop(double amount) => Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapContractStopApply(new OTCSwapContractStopApplyRequest(user)
                {
                    SwapcompactNo = contract.SwapcompactNo, ConfirmArchiveNo = contract.ConfirmArchiveNo, ApplyAmount = amount
                }));
                var stop = Stop(40000);
                return (contract.CompavailAmount, stop,
                    Infrastructure.TradeDataTests.Ok(user.Api.OTCSwapEtrustQry(new OTCSwapEtrustQryRequest(user) { BeginDate = today, EndDate = today })), Contract().CompavailAmount);
            });

            Assert.False(stopped.HasError, stopped.ErrorInfo);
            var row = Assert.Single(listed.Result, a => a.AllotNo == stopped.Response.AllotNo);
            Assert.Equal("600000", row.OptUnderlyCode);
            Assert.Equal((100000d, 60000d), (available, left));
        }

        // AddContractViewModel as it opens (OTCSwapService.InitialBankCardInfos): the bank cards of the OTC swap
        // user's client, as the stand-in's data file keeps them.
        [Fact]
        public void TheAddContractDialogReadsTheClientsBankCards()
        {
            var cards = OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                return Infrastructure.TradeDataTests.Answer(new OTCSwapService().InitialBankCardInfos());
            });

            var card = Assert.Single(cards);
            Assert.Equal(("6222000010005", "示例银行营业部"), (card.BankAccount, card.BankBranchName));
        }
    }
}
