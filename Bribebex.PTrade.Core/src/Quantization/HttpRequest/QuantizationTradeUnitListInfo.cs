using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化交易单元列表信息
    /// </summary>
    public class QuantizationTradeUnitListInfo
    {
        /// <summary>
        /// 账户类型（0:股票账户，3:期货账户）
        /// </summary>
        public string account_type { get; set; }

        /// <summary>
        /// 交易单元数据
        /// </summary>
        public List<TradeUnitResult> resp_result { get; set; }
    }

    /// <summary>
    /// 交易源账号数据
    /// </summary>
    public class TradeUnitResult
    {
        /// <summary>
        /// 交易单元
        /// </summary>
        public string trade_unit { get; set; }

        /// <summary>
        /// 已使用
        /// </summary>
        public string used { get; set; }

        /// <summary>
        /// 交易单元名称
        /// </summary>
        public string product_name { get; set; }
    }
}
