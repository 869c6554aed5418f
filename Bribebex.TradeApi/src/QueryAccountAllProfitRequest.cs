/*
 * Request for an account's overall profit, built from a user and carrying one OperatorNo string.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public class QueryAccountAllProfitRequest : Request
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string OperatorNo { get; set; }
        
        public QueryAccountAllProfitRequest(IUser user) : base(user)
        {
        }
    }
}
