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
    }
}
