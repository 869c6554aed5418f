/*
 * Pairs an integer trade number with an EntrustRequest, each behind a plain get/set property over
 * a private field, so they hold 0 and null until assigned.
 */
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketBatchEntrustInfo
    {
        int mIntTradeNo;

        public int TradeNo
        {
            get { return mIntTradeNo; }
            set { mIntTradeNo = value; }
        }
        
        EntrustRequest mEntrustRequestInfo;

        public EntrustRequest EntrustRequestInfo
        {
            get { return mEntrustRequestInfo; }
            set { mEntrustRequestInfo = value; }
        }
    }
}
