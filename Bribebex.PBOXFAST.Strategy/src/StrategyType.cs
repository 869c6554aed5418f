using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 策略类型
    /// </summary>
    public enum StrategyType
    {
        /// <summary>
        /// Descriptions follow the attribute order, so each doc comment sits between the attribute
        /// and its member; values 0 to 7 are explicit and should stay fixed, since other code may
        /// store them.
        /// </summary>
        [Description("定时埋单")]
        /// <summary>
        /// 定时埋单策略
        /// </summary>
        TimeAdvancedStrategy = 0,

        [Description("价格埋单")]
        /// <summary>
        /// 价格埋单策略
        /// </summary>
        PriceAdvancedStrategy = 1,

        [Description("移动止盈止损策略")]
        /// <summary>
        /// 移动止盈止损策略
        /// </summary>
        MovingStopProfitStrategy = 2,

        [Description("涨跌幅策略")]
        /// <summary>
        /// 涨跌幅策略
        /// </summary>
        ChangePctStrategy = 3,

        [Description("日均价策略")]
        /// <summary>
        /// 均线价策略
        /// </summary>
        MAStrategy = 4,

        [Description("量能策略")]
        /// <summary>
        /// 量能策略策略
        /// </summary>
        QuantityStrategy = 5,

        [Description("涨停打开卖出策略")]
        /// <summary>
        /// 涨停打开卖出策略
        /// </summary>
        UpPriceSellStrategy = 6,

        [Description("数量埋单")]
        /// <summary>
        /// 数量埋单
        /// </summary>
        AmountAdvancedStrategy = 7,

        // The template types that 026 ExportTemplateViewModel parses by name from the system
        // config's "Strategy" items and exports a template for.
        [Description("结构型策略-SR10")]
        SR10,
        [Description("结构型策略-SR12")]
        SR12,
        [Description("约定式算法交易策略-LY2")]
        LY2,
        [Description("被动指数型管理策略-SP1")]
        SP1,
        [Description("主动指数型管理策略-SA1")]
        SA1,
        [Description("衍生品策略-DS1")]
        DS1,
        [Description("套利策略-AB1")]
        AB1,
        XT1,
        XT2,
        XT3,
        XT4,
        XT5,
        KQ
    }
}
