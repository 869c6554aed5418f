/*
 * Reply to an OTC direct-sale entrust; extends Response with only the DirectNo direct-sale number.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销委托-应答
    /// </summary>
    public class OTCDirectEntrustResponse : Response
    {
        public OTCDirectEntrustResponse() { }

        /// <summary>
        /// 直销编号
        /// </summary>
        public int DirectNo { get; set; }
    }
}
