using SELLAFEN;
using SELLAFEN.AlphaTrade;
using SELLAFEN.Common;
using Xunit;

namespace PTrade.Tests.AlphaTrade
{
    public class AlphaTradeOrderTests
    {
        [Fact]
        public void ABasketsOrdersAllTakeTheTradeCategoryOfTheirAction()
        {
            var action = new OrderAction { ArbitrageTradeCategories = ArbitrageTradeCategoriesEnum.PortfolioTrading };
            action.OrderDic["600000"] = new StockOrderInfo { Code = "600000", TargetAmount = 300 };
            action.OrderDic["000001"] = new StockOrderInfo { Code = "000001", TargetAmount = 200 };

            action.CheckMethod();

            Assert.All(action.OrderDic.Values, o => Assert.Equal(ArbitrageTradeCategoriesEnum.PortfolioTrading, o.OrderType));
            Assert.Equal(ArbitrageTradeCategoriesEnum.PortfolioTrading, action.futureOrder.OrderType);
        }

        [Fact]
        public void AnEditedHedgeRowLeavesTheOtherRowsTheRestOfTheRoundedExposure()
        {
            var editor = new ATPortfolioPositionEditor { ExposureType = ExposureType.Absolute, ExposueValue = 2.6 };
            var edited = new FutureATPortfolioPositionImportItem { Code = "IF2406", ImportAmount = 1 };
            var other = new FutureATPortfolioPositionImportItem { Code = "IF2409", BuyHoldAmount = 10 };
            editor.HedgingImportPositions.Add(edited);
            editor.HedgingImportPositions.Add(other);

            editor.FutureSelectedChangedCommand.Execute(edited);

            // 2.6 lots round to 3, as in the other hedge calculations.
            Assert.Equal(1, edited.ImportAmount);
            Assert.Equal(2, other.ImportAmount);

            // With a single contract row the edited row keeps the amount typed into it.
            editor.HedgingImportPositions.Remove(other);
            editor.FutureSelectedChangedCommand.Execute(edited);
            Assert.Equal(1, edited.ImportAmount);
        }
    }
}
