/*
 * Holds one ETF's monitoring state: identity, quotes, IOPV figures, creation and redemption
 * arbitrage prices, spreads, profit figures, costs and funds. Every property with a full body
 * reads through GetValue and writes through SetValue from BindableBase, each passing a lambda that
 * names that same property. The seven basket balance values (calculated, buy and sell cost,
 * replacement and impact) are plain auto-properties instead, so they do not go through that
 * mechanism. No property computes anything from the others; every value here is only what was last
 * assigned.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// ETF监控信息
    /// </summary>
    public partial class ETFMonitorInfo : BindableBase
    {
        /// <summary>
        /// ETF 代码
        /// </summary>
        public string ETFCode
        {
            // Getter and setter must name the same property in their lambdas; if one pointed at
            // another property, reads and writes would go to different stored values.
            get { return GetValue(() => ETFCode); }
            set { SetValue(() => ETFCode, value); }
        }

        /// <summary>
        /// Stored as an int, like TriggerCount; every other numeric value in the class is a double.
        /// </summary>
        public int TradingDay
        {
            get { return GetValue(() => TradingDay); }
            set { SetValue(() => TradingDay, value); }
        }

        /// <summary>
        /// ETF 行情最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// ETF 行情 IOPV
        /// </summary>
        public double IOPV
        {
            get { return GetValue(() => IOPV); }
            set { SetValue(() => IOPV, value); }
        }

        /// <summary>
        /// 计算 IOPV
        /// </summary>
        public double CalculateIOPV
        {
            // Kept apart from IOPV, so the quoted and calculated values can be compared side by
            // side.
            get { return GetValue(() => CalculateIOPV); }
            set { SetValue(() => CalculateIOPV, value); }
        }

        /// <summary>
        /// 买入IOPV
        /// </summary>
        public double BuyIOPV
        {
            get { return GetValue(() => BuyIOPV); }
            set { SetValue(() => BuyIOPV, value); }
        }

        /// <summary>
        /// 卖出IOPV
        /// </summary>
        public double SellIOPV
        {
            get { return GetValue(() => SellIOPV); }
            set { SetValue(() => SellIOPV, value); }
        }

        /// <summary>
        /// 价差
        /// </summary>
        public double Spread
        {
            get { return GetValue(() => Spread); }
            set { SetValue(() => Spread, value); }
        }

        /// <summary>
        /// 套利方向
        /// </summary>
        public string Direction
        {
            // A free string rather than an enum, so any text is accepted and no set of direction
            // values is enforced here.
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        /// <summary>
        /// 申购套利最新买入价 
        /// </summary>
        public double PremiumBuy
        {
            get { return GetValue(() => PremiumBuy); }
            set { SetValue(() => PremiumBuy, value); }
        }

        /// <summary>
        /// 申购套利最新卖出价 
        /// </summary>
        public double PremiumSell
        {
            get { return GetValue(() => PremiumSell); }
            set { SetValue(() => PremiumSell, value); }
        }

        /// <summary>
        /// 申购套利套利价差(IOPV-一篮子卖价)
        /// </summary>
        public double PremiumSpread
        {
            // Not derived here from IOPV or basket prices; it holds whatever spread was last
            // assigned.
            get { return GetValue(() => PremiumSpread); }
            set { SetValue(() => PremiumSpread, value); }
        }

        /// <summary>
        /// 申购套利盈亏(费用总和-套利价差)
        /// </summary>
        public double PremiumProfit
        {
            // Nothing in this class links this to Attack or PremiumSpread, so whoever sets one
            // must keep the others consistent.
            get { return GetValue(() => PremiumProfit); }
            set { SetValue(() => PremiumProfit, value); }
        }

        /// <summary>
        /// 赎回套利最新买入价 
        /// </summary>
        public double DiscountBuy
        {
            get { return GetValue(() => DiscountBuy); }
            set { SetValue(() => DiscountBuy, value); }
        }

        /// <summary>
        /// 赎回套利最新卖出价 
        /// </summary>
        public double DiscountSell
        {
            get { return GetValue(() => DiscountSell); }
            set { SetValue(() => DiscountSell, value); }
        }

        /// <summary>
        /// 赎回套利套利价差(IOPV-一篮子卖价)
        /// </summary>
        public double DiscountSpread
        {
            get { return GetValue(() => DiscountSpread); }
            set { SetValue(() => DiscountSpread, value); }
        }

        /// <summary>
        /// 赎回套利盈亏(费用总和-套利价差)
        /// </summary>
        public double DiscountProfit
        {
            get { return GetValue(() => DiscountProfit); }
            set { SetValue(() => DiscountProfit, value); }
        }

        /// <summary>
        /// 可操作总费用
        /// </summary>
        public double Expenses
        {
            get { return GetValue(() => Expenses); }
            set { SetValue(() => Expenses, value); }
        }

        /// <summary>
        /// 申购套利费用总和(一篮子买价-卖出ETF价格+可操作总费用-现金替代)
        /// </summary>
        public double Attack
        {
            // Despite its name, the summary describes a total of creation arbitrage costs; it is
            // stored as assigned, like the other fields.
            get { return GetValue(() => Attack); }
            set { SetValue(() => Attack, value); }
        }
 
        /// <summary>
        /// 赎回套利费用总和
        /// </summary>
        public double RedemptionExpenses
        {
            get { return GetValue(() => RedemptionExpenses); }
            set { SetValue(() => RedemptionExpenses, value); }
        }

        /// <summary>
        /// ETF市场冲击成本总和
        /// </summary>
        public double ETFAttack
        {
            get { return GetValue(() => ETFAttack); }
            set { SetValue(() => ETFAttack, value); }
        }

        /// <summary>
        /// 可操作资金
        /// </summary>
        public double EnableBalance
        {
            // Stored separately from EstimateBalance; neither is limited by the other here.
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// 一篮子计算成本之和
        /// </summary>
        public double CalculateCostBalance {get; set;}

        /// <summary>
        /// 一篮子买价成本之和
        /// </summary>
        public double BuyCostBalance { get; set; }

        /// <summary>
        /// 一篮子卖价成本之和
        /// </summary>
        public double SellCostBalance { get; set; }

        /// <summary>
        /// 一篮子买价现金替代差额
        /// </summary>
        public double BuyReplaceBalance { get; set; }

        /// <summary>
        /// 一篮子卖价现金替代差额
        /// </summary>
        public double SellReplaceBalance { get; set; }

        /// <summary>
        /// 一篮子买价冲击成本
        /// </summary>
        public double BuyImpactBalance { get; set; }

        /// <summary>
        /// 一篮子卖价冲击成本
        /// </summary>
        public double SellImpactBalance { get; set; }

        /// <summary>
        /// 是否监控
        /// </summary>
        public bool IsMonitor
        {
            // Only stored here; this class does not act on the monitoring flag.
            get { return GetValue(() => IsMonitor); }
            set { SetValue(() => IsMonitor, value); }
        }

        /// <summary>
        /// 申购盈亏百分比
        /// </summary>
        public double PremiumProfitRadio
        {
            // Whether this is a fraction or a percentage value is not fixed by this class.
            get { return GetValue(() => PremiumProfitRadio); }
            set { SetValue(() => PremiumProfitRadio, value); }
        }

        /// <summary>
        /// 赎回盈亏百分比
        /// </summary>
        public double DiscountProfitRadio
        {
            get { return GetValue(() => DiscountProfitRadio); }
            set { SetValue(() => DiscountProfitRadio, value); }
        }

        /// <summary>
        /// 预估资金
        /// </summary>
        public double EstimateBalance
        {
            get { return GetValue(() => EstimateBalance); }
            set { SetValue(() => EstimateBalance, value); }
        }

        /// <summary>
        /// 触发套利次数
        /// </summary>
        public int TriggerCount
        {
            // An increment such as TriggerCount++ reads through GetValue and then writes through
            // SetValue, so the change passes through the same path as a direct assignment.
            get { return GetValue(() => TriggerCount); }
            set { SetValue(() => TriggerCount, value); }
        }
    }
}
