using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Order splitting: an entrust quantity or amount is cut into pieces by the split type chosen
    // in the entrust panel, within the per-order minimum, maximum and step.
    public class SplitHelperTests
    {
        [Fact]
        public void AFixedQuantitySplitCutsMaximumPiecesAndKeepsTheRest()
        {
            Assert.Equal(new List<int> { 300, 300, 300, 100 }, SplitHelper.Split(SplitTypeEnum.FixedAmountSplit, 1000, 100, 300, 100, false, 0));
        }

        [Fact]
        public void ADecreasingSplitStepsDownFromTheMaximumAndStartsAgain()
        {
            var pieces = SplitHelper.Split(SplitTypeEnum.AmountDecSplit, 1000, 100, 300, 100, false, 0);

            Assert.Equal(new List<int> { 300, 200, 100, 300, 100 }, pieces);
        }

        [Fact]
        public void ARandomSplitKeepsTheTotalAndEveryPieceInRange()
        {
            for (var run = 0; run < 20; run++)
            {
                var pieces = SplitHelper.Split(SplitTypeEnum.RandomSplit, 10000, 100, 1000, 100, false, 0);

                Assert.Equal(10000, pieces.Sum());
                Assert.All(pieces, p => Assert.InRange(p, 100, 1000));
            }
        }

        [Fact]
        public void AQuantityNoLargerThanOnePieceIsNotSplit()
        {
            Assert.Equal(new List<int> { 250 }, SplitHelper.Split(SplitTypeEnum.FixedAmountSplit, 250, 100, 300, 100, false, 0));
            Assert.Equal(new List<int> { 1000 }, SplitHelper.Split(SplitTypeEnum.NoSplit, 1000, 100, 300, 100, false, 0));
        }

        [Fact]
        public void AFixedAmountSplitTurnsEachSliceIntoWholeLots()
        {
            var pieces = SplitHelper.Split(SplitTypeEnum.FixedBalanceSplit, 10000m, 0, 3000, 0, 10m, 1000000, 100, 100, 0, false);

            Assert.Equal(new List<int> { 300, 300, 300, 100 }, pieces);
        }

        [Fact]
        public void ADecreasingAmountSplitDropsSlicesBelowTheMinimumQuantity()
        {
            // 3000, 2000, 1000, then 500 left: 50 shares at price 10 is below the 100 minimum.
            var pieces = SplitHelper.Split(SplitTypeEnum.BalanceDecSplit, 6500m, 0, 3000, 1000, 10m, 1000000, 100, 100, 0, false);

            Assert.Equal(new List<int> { 300, 200, 100 }, pieces);
        }
    }
}
