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
        // ReturnSwapUnSplitQryViewModel: the counter keeps no contract under another, so its un-split deals are
        // none; a request of no logged-in swap token is refused.
        [Fact]
        public void TheUnSplitQueryOfTheSwapUserIsAnsweredWithNoDealsToSplit()
        {
            var (unsplit, stranger) = SwapOrderTests.AsSwapUser(swap => (Infrastructure.TradeDataTests.Answer(swap.Api.QuerySwapUnSplit(new SwapUnSplitQryRequest(swap))),
                Infrastructure.TradeDataTests.Answer(swap.Api.QuerySwapUnSplit(new SwapUnSplitQryRequest(swap) { UserToken = "none" }))));

            Assert.False(unsplit.HasError, unsplit.ErrorInfo);
            Assert.Empty(unsplit.Result);
            Assert.True(stranger.HasError);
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
