using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 策略类型
    /// </summary>
    public enum StrategyType
    {
        /// <summary>
        /// 涨停买入
        /// </summary>
        [Description("涨停买入")]
        BuyAtLimitUp,

        /// <summary>
        /// 涨停打开拐点买入
        /// </summary>
        [Description("涨停打开拐点买入")]
        BuyAtSwerveOfLimitUpOpen,

        /// <summary>
        /// 涨停回封买入
        /// </summary>
        [Description("涨停回封买入")]
        BuyAtLimitUpBack,

        /// <summary>
        /// T-1低点买入
        /// </summary>
        [Description("T-1低点买入")]
        BuyAtLowOfOneBeforeT,

        /// <summary>
        /// T-2低点买入
        /// </summary>
        [Description("T-2低点买入")]
        BuyAtLowOfTwoBeforeT,

        /// <summary>
        /// MA5买入
        /// </summary>
        [Description("MA5买入")]
        BuyAtMA5,

        /// <summary>
        /// MA10买入
        /// </summary>
        [Description("MA10买入")]
        BuyAtMA10,

        /// <summary>
        /// 成本价集合竞价卖出
        /// </summary>
        [Description("成本价集合竞价卖出")]
        SellAtBreakEvenCallAution,

        /// <summary>
        /// 最新价小于等于昨日收盘价卖出
        /// </summary>
        [Description("最新价小于等于昨日收盘价卖出")]
        SellAtLastPriceLessThenPreClose,

        /// <summary>
        /// 涨停打开卖出
        /// </summary>
        [Description("涨停打开卖出")]
        SellAtLimitUpOpen,

        /// <summary>
        /// T-1高点卖出
        /// </summary>
        [Description("T-1高点卖出")]
        SellAtHighOfOneBeforeT,

        /// <summary>
        /// T-2高点卖出
        /// </summary>
        [Description("T-2高点卖出")]
        SellAtHighOfTwoBeforeT,

        /// <summary>
        /// 1分钟脉冲卖出
        /// </summary>
        [Description("1分钟脉冲卖出")]
        SellAtOneMinutePulse,

        /// <summary>
        /// 5分钟脉冲卖出
        /// </summary>
        [Description("5分钟脉冲卖出")]
        SellAtFiveMinutePulse,

        /// <summary>
        /// AP线出现信号买入
        /// </summary>
        [Description("AP线出现信号买入")]
        BuyAtSignOfAPLine,

        /// <summary>
        /// AP线出现信号卖出
        /// </summary>
        [Description("AP线出现信号卖出")]
        SellAtSignOfAPLine,

        /// <summary>
        /// 定价买入
        /// </summary>
        [Description("定价买入")]
        BuyAtFixedPrice,

        /// <summary>
        /// 定价卖出
        /// </summary>
        [Description("定价卖出")]
        SellAtFixedPrice,

        /// <summary>
        /// 负百分比买入
        /// </summary>
        [Description("负百分比买入")]
        BuyAtNegativePercentage,

        /// <summary>
        /// 百分比卖出
        /// </summary>
        [Description("百分比卖出")]
        SellAtPercentage,
    }

    /// <summary>
    /// MA5趋势前交易数
    /// </summary>
    public enum MA5PreCount
    {
        /// <summary>
        /// 5
        /// </summary>
        [Description("5")]
        Five = 5,

        /// <summary>
        /// 4
        /// </summary>
        [Description("4")]
        Four = 4,

        /// <summary>
        /// 3
        /// </summary>
        [Description("3")]
        Three = 3
    }

    /// <summary>
    /// MA10趋势前交易数
    /// </summary>
    public enum MA10PreCount
    {
        /// <summary>
        /// 10
        /// </summary>
        [Description("10")]
        Ten = 10,

        /// <summary>
        /// 9
        /// </summary>
        [Description("9")]
        Nine = 9,

        /// <summary>
        /// 8
        /// </summary>
        [Description("8")]
        Eight = 8,

        /// <summary>
        /// 7
        /// </summary>
        [Description("7")]
        Seven = 7,
    }
}
