/*
 * Extends the position import item with separate integer hold amounts for the buy and sell sides,
 * stored through the inherited GetValue/SetValue accessors.
 */
using SELLAFEN.AlgoTrade;
namespace SELLAFEN.AlphaTrade
{
    public class FutureATPortfolioPositionImportItem : ATPortfolioPositionImportItem
    {
        public int BuyHoldAmount { get { return GetValue(() => BuyHoldAmount); } set { SetValue(() => BuyHoldAmount, value); } }
        public int SellHoldAmount { get { return GetValue(() => SellHoldAmount); } set { SetValue(() => SellHoldAmount, value); } }
    }
}
