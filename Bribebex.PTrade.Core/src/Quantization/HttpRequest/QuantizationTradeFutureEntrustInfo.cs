using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// One page of futures orders, shaped like the stock order page. totalpage counts pages, so
    /// fetching every order means requesting each page in turn.
    /// </summary>
    public class QuantizationTradeFutureEntrustInfos
    {
        /// <summary>
        /// 当前页面全部委托数据
        /// </summary>
        public List<QuantizationTradeFutureEntrustInfo> transaction { get; set; }

        /// <summary>
        /// 委托数据总页码
        /// </summary>
        public int totalpage { get; set; }

    }

    /// <summary>
    /// 量化委托信息
    /// </summary>
    public class QuantizationTradeFutureEntrustInfo
    {
        /// <summary>
        /// 委托合同号
        /// </summary>
        public string entrust_no { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string exchange { get; set; }

        /// <summary>
        /// 委託時間
        /// </summary>
        public string entrust_time { get; set; }

        /// <summary>
        /// 合約編碼
        /// </summary>
        public string future_code { get; set; }

        /// <summary>
        /// 套保類型
        /// </summary>
        public string hedge_type { get; set; }

        /// <summary>
        /// 期貨方向
        /// </summary>
        public string futures_direction { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string error_message { get; set; }

        /// <summary>
        /// 委託買賣方向
        /// </summary>
        public string entrust_bs { get; set; }

        /// <summary>
        /// 委託狀態
        /// </summary>
        public string entrust_status { get; set; }

        /// <summary>
        /// 委託價格
        /// </summary>
        public decimal? entrust_price { get; set; }

        /// <summary>
        /// 委託數量
        /// </summary>
        public decimal? entrust_amount { get; set; }

        /// <summary>
        /// 成交金額
        /// </summary>
        public decimal? business_balance { get; set; }

        /// <summary>
        /// 成交數量
        /// </summary>
        public decimal? business_amount { get; set; }

        /// <summary>
        /// 可撤單数量
        /// </summary>
        public decimal? withdraw_amount { get; set; }
    }
}
