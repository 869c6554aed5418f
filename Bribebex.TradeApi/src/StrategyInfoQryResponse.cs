using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// One strategy row from the strategy information query. It derives from BindableBase, but
    /// these auto-properties raise no change notifications, so a bound view will not see later
    /// assignments. AlgoType holds a single character, '1', '2' or '3', and not the digit's numeric
    /// value. DeleteFlag is 'Y' or 'N'. SignalPort is a string, not a number.
    /// </summary>
    public class StrategyInfoQryResponse : WPF.Core.BindableBase, IResponse
    {

        /// <summary>
        /// 策略号，唯一标识（输出参数）
        /// </summary>
        public int StrategyNo { get; set; }

        /// <summary>
        /// 策略名称（输出参数）
        /// </summary>
        public String StrategyName { get; set; }

        /// <summary>
        /// 算法类型（1-实盘算法，2-公开算法，3-量化算法）（输出参数）
        /// </summary>
        public char AlgoType { get; set; }

        /// <summary>
        /// 最低投资额（输出参数）
        /// </summary>
        public double LowAmount { get; set; }

        /// <summary>
        /// 信号端口（输出参数）
        /// </summary>
        public String SignalPort { get; set; }

        /// <summary>
        /// 信号地址（输出参数）
        /// </summary>
        public String SignalAddress { get; set; }

        /// <summary>
        /// 头寸字符串（输出参数）
        /// </summary>
        public String PositionStr { get; set; }

        /// <summary>
        /// 删除标志（‘Y’—已删除，‘N’-未删除）（输出参数）
        /// </summary>
        public char DeleteFlag { get; set; }

        /// <summary>
        /// 策略提供者ID（输出参数）
        /// </summary>
        public int StrategyProviderId { get; set; }
    }
}
