/*
 * Request whose constructor passes the user to Request. The entrust number, entrust property,
 * exchange, contact and identity-type strings are plain auto-properties that stay null until a
 * caller sets them.
 */
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public class SecuprtWithdrawRequest : Request
    {
        public SecuprtWithdrawRequest(IUser user) : base(user)
        {

        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get; set; }


        public string ContactInfo { get; set; }
        public string IdentityType { get; set; }
    }
}
