using Bribebex.PBOXFAST.Infrastructure;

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

        public bool IsEnabledOver
        {
            get { return GetValue(() => IsEnabledOver); }
            set { SetValue(() => IsEnabledOver, value); }
        }

        private void OutputLog(string message)
        {
            LogHelper.LogInfo(message);
        }

        /// <summary>
        /// An order refused by the counter: the reply's request id is the key its batch entry was
        /// registered under before sending.
        /// </summary>
        private void UfxCallback_OnErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            HandleComponentEntrustResponse(requestId, errorInfo, 0, requestId);
        }
    }
}
