using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// One page of stock orders. totalpage is the number of pages, not the number of rows, so all
    /// pages are needed to get every order.
    /// </summary>
    public class QuantizationTradeEntrustInfos
    {
        /// <summary>
        /// 当前页面全部委托数据
        /// </summary>
        public List<QuantizationTradeEntrustInfo> transaction { get; set; }

        /// <summary>
        /// 委托数据总页码
        /// </summary>
        public int totalpage { get; set; }

    }

    /// <summary>
    /// 量化委托信息
    /// </summary>
    public class QuantizationTradeEntrustInfo
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string stock { get; set; }

        /// <summary>
        /// 委托对象
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? price { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? entrust_price { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        public decimal? business_price { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public string share { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? business_amount { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string status { get; set; }
    }
}
