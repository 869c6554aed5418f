using System.Collections.Generic;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The grid screen sizes each level through APGridValue (the text the setting saves) and starts
    /// trading from the level whose upper edge is the start price.
    /// </summary>
    public class GridLevelTests
    {
        [Fact]
        public void LevelAmountsGrowByTheIncreaseAndStayWithinMinAndMax()
        {
            var value = new APGridValue("5,1.5,20,2");

            Assert.True(value.IsOK);
            Assert.Equal(new[] { 5, 9, 20, 2 }, new[] { value.Get(0), value.Get(3), value.Get(20), value.Get(-10) });
            Assert.Equal("5,1.5,20,2", value.ToString());
        }

        [Fact]
        public void AStartValueOutsideMinAndMaxIsRefusedAndTheTextKept()
        {
            var value = new APGridValue("30,1,20,1");

            Assert.False(value.IsOK);
            Assert.Equal("30,1,20,1", value.ToString());
        }

        [Fact]
        public void TheStartLevelIsTheGridWhoseUpperEdgeIsTheStartPrice()
        {
            var info = new GridTradeInfo("000001")
            {
                Parameter = new GridTradeParameter { InitPrice = 10.0 },
                TradeGrids = new List<GridTradeGrid>
                {
                    new GridTradeGrid { UpPrice = 10.2, DownPrice = 10.1 },
                    new GridTradeGrid { UpPrice = 10.1, DownPrice = 10.0 },
                    new GridTradeGrid { UpPrice = 10.0, DownPrice = 9.9 },
                },
            };

            info.InitCurrentGrid();
            Assert.Equal(2, info.CurrentGrid);
            Assert.Equal(10.0, info.GetBasePrice());

            info.Parameter.InitPrice = 9.5;
            info.InitCurrentGrid();
            Assert.Equal(9.9, info.GetBasePrice());
        }

        [Fact]
        public void AReloadedEntrustAddsItsAmountsToTheGridAndPlanTotals()
        {
            var info = new GridTradeInfo("000001")
            {
                Parameter = new GridTradeParameter(),
                TradeGrids = new List<GridTradeGrid> { new GridTradeGrid() },
            };

            // The reload restores a saved buy with 200 filled for 2000 into empty totals.
            var saved = new EntrustQryResponse { EntrustNo = "9", EntrustBS = '1', EntrustAmount = 500, BusinessAmount = 200, BusinessBalance = 2000 };
            info.UpdateTradeProgress(1, GridTradeEntrust.CopyFrom(saved), null);

            Assert.Equal(new[] { 200, 200 }, new[] { info.BuyBusinessAmount, info.TradeGrids[0].BuyBusinessAmount });
            Assert.Equal(2000, info.BuyBusinessBalance);
        }
    }
}
