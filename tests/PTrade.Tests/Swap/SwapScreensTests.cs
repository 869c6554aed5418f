using System.Linq;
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
