/*
 * Holds the order and risk-control settings for a strategy. Buy, sell, take-profit and stop-loss
 * each have a reference price paired with a ratio, alongside limits on capital per stock, maximum
 * position, contract count and holding days. The constructor assigns every property, so a new
 * instance carries these starting values rather than plain type defaults. Buy and sell references
 * start at close, take-profit and stop-loss references at lastprice, and every decimal starts at
 * AIRobotStatic.default_value_decimal. Properties pass values straight through with no range
 * checks.
 */
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 策略委托属性
    /// </summary>
    public class StrategyEntrustDetailInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StrategyEntrustDetailInfo()
        {
            //委托
            //买入参考价
            buy_price_refer = PriceRefer.close;
            //买入溢价比例
            buy_refer_ratio = AIRobotStatic.default_value_decimal;
            //卖出参考价
            sell_price_refer = PriceRefer.close;
            //卖出溢价比例
            sell_refer_ratio = AIRobotStatic.default_value_decimal;
            //资金使用比例
            capital_use_ratio = AIRobotStatic.default_value_decimal;
            //止盈参考价
            stop_profit_refer = PriceRefer.lastprice;
            //止盈比例
            profit_refer_ratio = AIRobotStatic.default_value_decimal;
            //止损参考价
            stop_loss_refer = PriceRefer.lastprice;
            //止损比例
            loss_refer_ratio = AIRobotStatic.default_value_decimal;
            //单只标的资金
            capital_of_per_share = AIRobotStatic.default_value_decimal;
            //最大持仓量
            max_position = AIRobotStatic.default_value_decimal;
            //交易合约份数
            capital_of_transaction = AIRobotStatic.default_value_decimal;
            //持续购买时间
            hold_days = AIRobotStatic.default_value_decimal;
        }

        /// <summary>
        /// Starts as PriceRefer.close from the constructor; any value cast to PriceRefer, even one
        /// it does not define, is stored as given.
        /// </summary>
        private PriceRefer buyPriceRefer;

        /// <summary>
        /// 买入参考价
        /// </summary>
        public PriceRefer buy_price_refer
        {
            get { return this.buyPriceRefer; }
            set { this.buyPriceRefer = value; }
        }

        /// <summary>
        /// Paired with buy_price_refer and starts at AIRobotStatic.default_value_decimal; the
        /// setter accepts any decimal, negative included.
        /// </summary>
        private decimal buyReferRatio;

        /// <summary>
        /// 买入溢价比例
        /// </summary>
        public decimal buy_refer_ratio
        {
            get { return this.buyReferRatio; }
            set { this.buyReferRatio = value; }
        }

        private PriceRefer sellPriceRefer;

        /// <summary>
        /// 卖出参考价
        /// </summary>
        public PriceRefer sell_price_refer
        {
            get { return this.sellPriceRefer; }
            set { this.sellPriceRefer = value; }
        }

        private decimal sellReferRatio;

        /// <summary>
        /// 卖出溢价比例
        /// </summary>
        public decimal sell_refer_ratio
        {
            get { return this.sellReferRatio; }
            set { this.sellReferRatio = value; }
        }

        private decimal capitalUseRatio;

        /// <summary>
        /// 资金使用比例
        /// </summary>
        public decimal capital_use_ratio
        {
            get { return this.capitalUseRatio; }
            set { this.capitalUseRatio = value; }
        }

        /// <summary>
        /// Starts as PriceRefer.lastprice, unlike the buy and sell references, which start at
        /// close.
        /// </summary>
        private PriceRefer stopProfitRefer;

        /// <summary>
        /// 止盈参考价
        /// </summary>
        public PriceRefer stop_profit_refer
        {
            get { return this.stopProfitRefer; }
            set { this.stopProfitRefer = value; }
        }

        /// <summary>
        /// Paired with stop_profit_refer; like every ratio here, it is stored without bounds.
        /// </summary>
        private decimal profitReferRatio;

        /// <summary>
        /// 止盈比例
        /// </summary>
        public decimal profit_refer_ratio
        {
            get { return this.profitReferRatio; }
            set { this.profitReferRatio = value; }
        }

        private PriceRefer stopLossRefer;

        /// <summary>
        /// 止损参考价
        /// </summary>
        public PriceRefer stop_loss_refer
        {
            get { return this.stopLossRefer; }
            set { this.stopLossRefer = value; }
        }

        private decimal lossReferRatio;

        /// <summary>
        /// 止损比例
        /// </summary>
        public decimal loss_refer_ratio
        {
            get { return this.lossReferRatio; }
            set { this.lossReferRatio = value; }
        }

        //额外扩展风控
        private decimal capitalOfPerShare;

        /// <summary>
        /// 单支标的金额
        /// </summary>
        public decimal capital_of_per_share
        {
            // Starts at AIRobotStatic.default_value_decimal like the other limits below; nothing
            // compares it with capital_use_ratio or max_position.
            get { return this.capitalOfPerShare; }
            set { this.capitalOfPerShare = value; }
        }

        /// <summary>
        /// Held as a decimal, so fractional positions are stored without rounding.
        /// </summary>
        private decimal maxPosition;

        /// <summary>
        /// 最大持仓量
        /// </summary>
        public decimal max_position
        {
            get { return this.maxPosition; }
            set { this.maxPosition = value; }
        }

        private decimal capitalOfTransaction;

        /// <summary>
        /// 交易合约份数
        /// </summary>
        public decimal capital_of_transaction
        {
            // Although it counts contracts, the value is a decimal and is not checked for being
            // whole or positive.
            get { return this.capitalOfTransaction; }
            set { this.capitalOfTransaction = value; }
        }

        private decimal holdDays;

        /// <summary>
        /// 持续购买天数
        /// </summary>
        public decimal hold_days
        {
            // Held as a decimal, so fractional or zero days are accepted unchanged.
            get { return this.holdDays; }
            set { this.holdDays = value; }
        }
    }
}
