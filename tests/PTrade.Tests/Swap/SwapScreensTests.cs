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
