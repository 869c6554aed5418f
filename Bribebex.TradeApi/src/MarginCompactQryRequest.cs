
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Paged margin contract query that filters by exchange, account, stock, contract type and
    /// repaid status; PositionStr and RequestNum page the results.
    /// </summary>
    public class MarginCompactQryRequest : Request
    {
        /// <summary>
        /// The query runs under the given user's account.
        /// </summary>
        public MarginCompactQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 合约类别（0：融资合约1：融券合约）
        /// </summary>
        public char CompactType { get; set; }

        /// <summary>
        /// 查询类型（0未偿还的合约1已经偿还的合约）
        /// </summary>
        public char QueryType { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
        public string Need_count { get; set; }
        public string Page_flag { get; set; }
        public string Position_str { get; set; }
    }
}
