using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 盘口套利用例——全局参数设置界面所需的数据实体;
    /// </summary>
    public class HandicapSpreadTradeParameter : ToolParameter
    {
        /// <summary>
        /// 时间间隔;
        /// </summary>
        public int TimeInterval { get; set; }

        /// <summary>
        /// 撤单比率;
        /// </summary>
        public double WithdrawRate { get; set; }

        /// <summary>
        /// 买入撤单时间;
        /// </summary>
        public int WithdrawBuyTime { get; set; }

        /// <summary>
        /// 熔断点位;
        /// </summary>
        public double LimitUpDownPercent { get; set; }

        /// <summary>
        /// 结算模块;
        /// </summary>
        public Handicap ClearanceHandicap { get; set; }
    }
}
