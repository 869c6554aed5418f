/*
 * Holds the record of one suspended stock: its code and name, amounts, suspension and last prices,
 * order number and status, deal figures, trade date, exchange type and market. Every property
 * reads and writes through the Setting base's GetValue and SetValue, with a lambda naming the
 * property as the key.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 停牌股票
    /// </summary>
    public class SuspensionStock : Setting
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            // The lambda names the property to the base store, so a getter and its setter must
            // name the same property or they would use different entries.
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// LeftAmount, TotalAmount and DealAmount are int counts, while the prices are doubles, and
        /// none of the setters checks a range.
        /// </summary>
        public int LeftAmount
        {
            get { return GetValue(() => LeftAmount); }
            set { SetValue(() => LeftAmount, value); }
        }


        public int TotalAmount
        {
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }

        public double SuspensionPrice
        {
            get { return GetValue(() => SuspensionPrice); }
            set { SetValue(() => SuspensionPrice, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 委托编号（可以用来撤单）
        /// </summary>
        public string EntrustNo
        {
            // The entrust number is kept as a string exactly as it was set, since it is the value
            // used to cancel the order.
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public EntrustStatus EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealAmount
        {
            get { return GetValue(() => DealAmount); }
            set { SetValue(() => DealAmount, value); }
        }


        /// <summary>
        /// 成交均价
        /// </summary>
        public double DealPrice
        {
            get { return GetValue(() => DealPrice); }
            set { SetValue(() => DealPrice, value); }
        }

        /// <summary>
        /// TradeDate, ExchangeType and Market are plain strings, and no format is checked when they
        /// are set.
        /// </summary>
        public string TradeDate
        {
            get { return GetValue(() => TradeDate); }
            set { SetValue(() => TradeDate, value); }
        }


        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }


        public string Market
        {
            get { return GetValue(() => Market); }
            set { SetValue(() => Market, value); }
        }

    }
}
