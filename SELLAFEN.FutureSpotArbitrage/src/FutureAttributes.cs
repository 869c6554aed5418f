/*
 * Holds futures-specific order attributes on top of ObjectAttributes: side, open/close flag, order
 * style, quantity fields and limit-order settings. FutureDirectionToStockDirection splits one
 * combined FutureDirections value into the side and the open/close flag. Both price methods pass a
 * handicap and an offset through CalcOffset, using the inherited LastQuote and Hops. The auto
 * method reads BuySellHandicap and HandicapOffset from state and stores its result in
 * AutoHandicapPrice. The manual method takes them as arguments and stores ManualHandicapPrice.
 * Both read the FutureDirection property, so it should be set before pricing.
 */
using SELLAFEN.Common;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 期货属性
    /// </summary>
    public class FutureAttributes : ObjectAttributes
    {
        #region 下单关键属性
        /// <summary>
        /// 买卖方向
        /// </summary>
        public EntrustBS FutureBsDirection
        {
            get { return GetValue<EntrustBS>(() => FutureBsDirection); }
            set { SetValue(() => FutureBsDirection, value); }
        }

        /// <summary>
        /// Only GetAutoFutureHandicapPrice reads this; the manual method takes its own handicap
        /// argument.
        /// </summary>
        public FutureHandicap BuySellHandicap
        {
            get { return GetValue<FutureHandicap>(() => BuySellHandicap); }
            set { SetValue(() => BuySellHandicap, value); }
        }

        /// <summary>
        /// Written together with FutureBsDirection by FutureDirectionToStockDirection.
        /// </summary>
        public FuturesDirection FutureOpneCloseDirection
        {
            get { return GetValue<FuturesDirection>(() => FutureOpneCloseDirection); }
            set { SetValue(() => FutureOpneCloseDirection, value); }
        }
        #endregion


        #region 下单策略中的属性
        /// <summary>
        /// 期货下单方式
        /// </summary>
        public FutureDirections FutureDirection
        {
            // FutureDirectionToStockDirection does not update this property: its parameter has the
            // same name and hides it.
            get { return GetValue<FutureDirections>(() => FutureDirection); }
            set { SetValue(() => FutureDirection, value); }
        }



        /// <summary>
        /// 合约乘数
        /// </summary>
        public int ContactMultiplier
        {
            // This class never links ContactMultiplier, OrderCopies and OrderFutureTotalAmount;
            // each value is stored exactly as given.
            get { return GetValue<int>(() => ContactMultiplier); }
            set { SetValue(() => ContactMultiplier, value); }
        }
        /// <summary>
        /// 下单份数
        /// </summary>
        public int OrderCopies
        {
            get { return GetValue<int>(() => OrderCopies); }
            set { SetValue(() => OrderCopies, value); }
        }
        /// <summary>
        /// 下单总数
        /// </summary>
        public int OrderFutureTotalAmount
        {
            get { return GetValue<int>(() => OrderFutureTotalAmount); }
            set { SetValue(() => OrderFutureTotalAmount, value); }
        }
        #endregion

        #region 函数方法
        /// <summary>
        /// 期货下单方式转换成买卖标识（FutureOpneCloseDirection，EntrustBS)
        /// </summary>
        /// <param name="FutureDirection"></param>
        public void FutureDirectionToStockDirection(FutureDirections FutureDirection)
        {
            // Here the switch reads the argument, not the property. For example, OpenSell gives
            // Sell with Open, and CloseBuy gives Buy with Close.
            switch (FutureDirection)
            {
                case FutureDirections.OpenBuy:
                    FutureBsDirection = EntrustBS.Buy;
                    FutureOpneCloseDirection = FuturesDirection.Open;
                    break;
                case FutureDirections.OpenSell:
                    FutureBsDirection = EntrustBS.Sell;
                    FutureOpneCloseDirection = FuturesDirection.Open;
                    break;
                case FutureDirections.CloseBuy:
                    FutureBsDirection = EntrustBS.Buy;
                    FutureOpneCloseDirection = FuturesDirection.Close;
                    break;
                // Catches CloseSell and also any other value, including undefined casts, which all
                // map to Sell with Close.
                default:
                    FutureBsDirection = EntrustBS.Sell;
                    FutureOpneCloseDirection = FuturesDirection.Close;
                    break;
            }
        }
        /// <summary>
        /// 自动获取期货挂单价
        /// </summary>
        public double GetAutoFutureHandicapPrice()
        {
            var offsetHandicap = 0.0;//最小价格波动单位
            // The offset depends on FutureDirection, the number of steps in HandicapOffset and the
            // inherited Hops.
            offsetHandicap = CalcOffset.GetFutureOffsetPrice(FutureDirection, HandicapOffset, Hops);
            // The price is cached in AutoHandicapPrice as well as returned, so a later read of the
            // property sees the last computed value.
            AutoHandicapPrice = CalcOffset.GetFutureLastPriceByBuySellHandicap(LastQuote, BuySellHandicap, offsetHandicap);
            return AutoHandicapPrice;
        }
        public double GetManualFutureHandicapPrice(FutureHandicap buySellHandicap, int handicapOffset)
        {
            var offsetHandicap = 0.0;//最小价格波动单位
            // Only the handicap and the offset come from the arguments; the direction is still the
            // FutureDirection property.
            offsetHandicap = CalcOffset.GetFutureOffsetPrice(FutureDirection, handicapOffset, Hops);
            ManualHandicapPrice = CalcOffset.GetFutureLastPriceByBuySellHandicap(LastQuote, buySellHandicap, offsetHandicap);
            return ManualHandicapPrice;
        }
        #endregion


        #region 限价挂单方式
        /// <summary>
        /// 明细限价挂单买卖方向
        /// </summary>
        public FutureHandicap DetailLimitPriceHandicap
        {
            // Neither price method reads DetailLimitPriceHandicap or DetailLimitPriceOffset; they
            // are stored separately from BuySellHandicap and HandicapOffset.
            get { return GetValue<FutureHandicap>(() => DetailLimitPriceHandicap); }
            set { SetValue(() => DetailLimitPriceHandicap, value); }
        }
        /// <summary>
        /// 明细限价挂单偏移
        /// </summary>
        public int DetailLimitPriceOffset
        {
            get { return GetValue<int>(() => DetailLimitPriceOffset); }
            set { SetValue(() => DetailLimitPriceOffset, value); }
        }
        #endregion
    }
}
