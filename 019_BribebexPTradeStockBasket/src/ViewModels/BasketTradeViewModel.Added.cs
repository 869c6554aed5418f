
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// The basket order screen's own state that its pieces use and no piece declares.
    /// </summary>
    public partial class BasketTradeViewModel
    {
        private char MenuEntrustWayInfo;
        private string OpStationType;
        private char MenuEntrustWayInfo_CreUser;
        private string OpStationType_CreUser;
        private char creditEntrustWay;
        private string creditOpStation;
        private bool isTradeNoSwitching;
        private bool isEntrusting;
        private bool isLoadBasketTradeInfo;
        private bool YPp52InWlm;
        private bool mWr57ypn0F;
    }
}
