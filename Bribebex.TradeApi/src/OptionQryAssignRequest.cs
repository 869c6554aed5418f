/*
 * Holds filters for an assignment query: exchange, option account, option code and a char hold
 * type, which reads '\0' if left unset. The constructor forwards the user to the base Request.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class OptionQryAssignRequest : Request
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType{get;set;}
        /// <summary>
        /// 期权账户代码
        /// </summary>
        public string OptionAccount{get;set;}
        /// <summary>
        /// 备兑标识
        /// </summary>
        public char HoldType{get;set;}
        /// <summary>
        /// 期权合约代码
        /// </summary>
        public string OptionCode{get;set;}
        public OptionQryAssignRequest(IUser user):base(user)
        {
            
            // Assigned after the base constructor runs, so 'B' overrides any AssetProp value set
            // there.
            this.AssetProp = 'B';
        }
    }
}
