using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// Option position result. It carries only the position list as a public field and, unlike the
    /// stock and futures results, has no balance figures.
    /// </summary>
    public class QuantizationTradeOptionPositionInfos
    {
        /// <summary>
        /// 持仓查询数据
        /// </summary>
        public List<QuantizationTradeOptionPositionInfo> position;
    }

    /// <summary>
    /// 量化持仓查询信息
    /// </summary>
    public class QuantizationTradeOptionPositionInfo
    {
        /// <summary>
        /// 期权代码
        /// </summary>
        public string option_code { get; set; }
        
        /// <summary>
        /// 期权名称
        /// </summary>
        public string option_name { get; set; }

        /// <summary>
        /// 标的代码
        /// </summary>
        public string stock_code { get; set; }

        /// <summary>
        /// 持仓方向
        /// </summary>
        public string position_direction { get; set; }

        /// <summary>
        /// 期权类型
        /// </summary>
        public string option_type { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        public decimal? enable_amount { get; set; }

        /// <summary>
        /// 持仓保证金
        /// </summary>
        public decimal? hold_margin { get; set; }

        /// <summary>
        /// 持仓均价
        /// </summary>
        public decimal? average_price { get; set; }

        /// <summary>
        /// 当前数量
        /// </summary>
        public decimal? current_amount { get; set; }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public decimal? income_balance { get; set; }

        /// <summary>
        /// 权利金收支
        /// </summary>
        public decimal? exercise_income { get; set; }

        /// <summary>
        /// 当前价格
        /// </summary>
        public decimal? last_price { get; set; }

        /// <summary>
        /// 行权价格
        /// </summary>
        public decimal? exercise_price { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string exercise_date { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }
    }
}
