using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// One page of option orders. Amounts and prices are nullable decimals, so a field the server
    /// leaves out stays null instead of becoming zero.
    /// </summary>
    public class QuantizationTradeOptionEntrustInfos
    {
        /// <summary>
        /// 当前页面全部委托数据
        /// </summary>
        public List<QuantizationTradeOptionEntrustInfo> transaction { get; set; }

        /// <summary>
        /// 委托数据总页码
        /// </summary>
        public int totalpage { get; set; }

    }

    /// <summary>
    /// 量化委托信息
    /// </summary>
    public class QuantizationTradeOptionEntrustInfo
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string entrust_no { get; set; }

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
        /// 委托时间
        /// </summary>
        public string entrust_time { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string entrust_status { get; set; }

        /// <summary>
        /// 委托买卖方向
        /// </summary>
        public string entrust_bs { get; set; }

        /// <summary>
        /// 期权方向
        /// </summary>
        public string option_direction { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string entrust_prop { get; set; }

        /// <summary>
        /// 开平标志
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
        /// 成交金额
        /// </summary>
        public decimal? business_balance { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? business_amount { get; set; }

        /// <summary>
        /// 可撤单数量
        /// </summary>
        public decimal? withdraw_amount { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }
    }
}
