/*
 * Describes a securities transfer between accounts as settable properties on the user-bound
 * Request base. Per its comment, an empty StockCode makes it a fund-transfer query instead.
 */
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public class SecuTransferRequest : Request
    {
        public SecuTransferRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// Must match StockAccount, but nothing here checks the pairing.
        /// </summary>
        public string ExchangeType { get;set; }
        /// <summary>
        /// 股东代码/注意：股东代码和交易所类型需匹配
        /// </summary>
        public string StockAccount { get;set; }
        /// <summary>
        /// 证券代码如果为空，是查询资金划拨
        /// </summary>
        public string StockCode { get;set; }
        /// <summary>
        /// 划拨数量
        /// </summary>
        public int OccurAmount { get;set; }
        /// <summary>
        /// 委托方向/O-存入，I-取出
        /// </summary>
        public char TransDirection { get;set; }
        /// <summary>
        /// 信用交易类型/C-担保品，D-普通证券(非担保品)
        /// </summary>
        public string CrdttransType { get;set; }
    }

}
