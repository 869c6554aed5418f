/*
 * Holds the reply to withdrawing one ordinary-securities order: the entrust number, available
 * amount, stock account and stock code, all as plain auto-properties.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通证券指定委托单撤单响应消息
    /// </summary>
    public class SecuprtWithdrawResponse : IWithdrawResponse, IResponse
    {
        /// <summary>
        /// 合同号
        /// </summary>
        public string EntrustNo
        {
            get;
            set;
        }
        public int EnableAmount { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
    }
}
