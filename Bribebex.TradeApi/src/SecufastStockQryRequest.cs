/*
 * Queries tradable stocks, optionally narrowed by StockCode and ExchangeType.
 */
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public class SecufastStockQryRequest : Request
    {
        /// <summary>
        /// Per the property comments, a RequestNum that is unset or above 1000 returns 1000 rows,
        /// and later pages are reached through PositionStr.
        /// </summary>
        public SecufastStockQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 股票代码(留空即查询全部可交易的股票)	
        /// </summary>
        public string StockCode { get;set; }
        /// <summary>
        /// 交易所类型/E：深圳,H：上海	
        /// </summary>
        public string ExchangeType { get;set; }
        /// <summary>
        /// 本次请求的记录数，若未填（或为空）或大于1000，则返回1000行；若请求的记录数大于1000，可以通过输入PositionStr来查询。
        /// </summary>
        public int RequestNum { get;set; }
        /// <summary>
        /// 业务定位串
        /// </summary>
        public string PositionStr { get;set; }
    }
}
