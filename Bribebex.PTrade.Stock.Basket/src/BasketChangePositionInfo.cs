/*
 * Holds one stock row for the basket rebalancing screens: current holdings, target holdings and
 * the rebalance basket. Every property reads and writes its value through BindableBase's GetValue
 * and SetValue, and a lambda naming the property itself picks the stored entry, so no backing
 * fields are declared here. Nothing is computed in this class; quantities, prices, amounts and
 * weights are all set from outside.
 */
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// 组合调仓Ui  当前持仓、目标持仓、调仓篮子显示的股票信息基类
    /// </summary>
    public class BasketChangePositionInfo : BindableBase
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            // The lambda passed here names this same property as the key for its stored value, and
            // every property below follows the same pattern.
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
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 当前数量
        /// </summary>
        public int CurrentAmount
        {
            // Both quantities are whole share counts held as int, so fractional or very large
            // holdings cannot be represented.
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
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
        /// 市值
        /// </summary>
        public double MarketValue
        {
            // MarketValue is not derived from CurrentAmount and LastPrice here, so whatever fills
            // this row must keep it in step with them.
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }
        /// <summary>
        /// 卖出额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }


        /// <summary>
        /// 委托数量 （调仓篮子界面）
        /// </summary>
        public int EntrustAmount
        {
            // Only the rebalance basket view uses this order quantity, so rows shown as current or
            // target holdings may leave it at zero.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }


        /// <summary>
        /// 数量权重
        /// </summary>
        public int AmountWeight
        {
            // AmountWeight is an int, while BalanceWeight below is a double, so quantity weights
            // cannot hold fractions.
            get { return GetValue(() => AmountWeight); }
            set { SetValue(() => AmountWeight, value); }
        }

        /// <summary>
        /// 金额权重
        /// </summary>
        public double BalanceWeight
        {
            get { return GetValue(() => BalanceWeight); }
            set { SetValue(() => BalanceWeight, value); }
        }

        /// <summary>
        /// 买入额
        /// </summary>
        public double BuyBalance
        {
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }


        /// <summary>
        /// 市场编号
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }


        /// <summary>
        /// 每手股数
        /// </summary>
        public int SharesPerHand
        {
            // The lot size is stored per row, so rows for different stocks can each carry their
            // own value.
            get { return GetValue(() => SharesPerHand); }
            set { SetValue(() => SharesPerHand, value); }
        }
    }

}
