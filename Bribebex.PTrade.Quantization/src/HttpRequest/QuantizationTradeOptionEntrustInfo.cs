using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// One page of option orders. Property names match the JSON keys, so renaming either breaks
    /// binding.
    /// </summary>
    public class QuantizationTradeOptionEntrustInfos
    {
        /// <summary>
        /// Null when the response omits the key; callers should treat that like an empty page.
        /// </summary>
        public List<QuantizationTradeOptionEntrustInfo> transaction { get; set; }

        /// <summary>
        /// Total page count, not total orders; it is zero when the key is absent, so a loop that
        /// pages until totalpage must also stop at zero.
        /// </summary>
        public int totalpage { get; set; }
    }

    /// <summary>
    /// Option order record; amounts are nullable decimals, so missing values stay null rather than
    /// zero. Names mirror JSON keys and must not be renamed.
    /// </summary>
    public class QuantizationTradeOptionEntrustInfo
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string entrust_no { get; set; }

        /// <summary>
        /// 合约编码（大写）
        /// </summary>
        public string option_code { get; set; }

        /// <summary>
        /// 合约名称
        /// </summary>
        public string option_name { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string stock_code { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string entrust_time { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string entrust_status { get; set; }

        /// <summary>
        /// HTTPAPI委托方向
        /// </summary>
        public string entrust_bs { get; set; }

        /// <summary>
        /// 期权交易方向
        /// </summary>
        public string option_direction { get; set; }

        /// <summary>
        /// 投机套保
        /// </summary>
        public string entrust_prop { get; set; }

        /// <summary>
        /// 备兑类型
        /// </summary>
        public string covered_flag { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? entrust_price { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? entrust_amount { get; set; }

        /// <summary>
        /// 成交均价
        /// </summary>
        public decimal? business_balance { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? business_amount { get; set; }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public decimal? withdraw_amount { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }

    }
}
