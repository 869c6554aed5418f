using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// Futures position result. position is a public field, which Json.NET fills just as it does
    /// properties. The balances are nullable and stay null when missing.
    /// </summary>
    public class QuantizationTradeFuturePositionInfos
    {
        /// <summary>
        /// 持仓查询数据
        /// </summary>
        public List<QuantizationTradeFuturePositionInfo> position;

        /// <summary>
        /// 权益余额
        /// </summary>
        public decimal? equity_balance { get; set; }

        /// <summary>
        /// 可用余额
        /// </summary>
        public decimal? enable_balance { get; set; }
    }

    /// <summary>
    /// 量化持仓查询信息
    /// </summary>
    public class QuantizationTradeFuturePositionInfo
    {
        /// <summary>
        /// 期货代码
        /// </summary>
        public string future_code { get; set; }

        /// <summary>
        /// 持仓方向
        /// </summary>
        public string position_direction { get; set; }

        /// <summary>
        /// 开始份额
        /// </summary>
        public decimal? begin_amount { get; set; }

        /// <summary>
        /// 可用份额
        /// </summary>
        public decimal? enable_amount { get; set; }

        /// <summary>
        /// 持仓保证金
        /// </summary>
        public decimal? hold_margin { get; set; }

        /// <summary>
        /// 平均价格
        /// </summary>
        public decimal? average_price { get; set; }

        /// <summary>
        /// 实时数量
        /// </summary>
        public decimal? real_current_amount { get; set; }

        /// <summary>
        /// 实时数量
        /// </summary>
        public decimal? old_current_amount { get; set; }

        /// <summary>
        /// 持仓浮动盈亏
        /// </summary>
        public decimal? hold_income_float { get; set; }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public decimal? hold_income { get; set; }

        /// <summary>
        /// 期货当前价格
        /// </summary>
        public decimal? futu_last_price { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }
    }
}
