/*
 * Reply to an OTC direct-sale audit; adds no members to Response.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销审核-应答
    /// </summary>
    public class OTCDirectAuditResponse : Response
    {
        public OTCDirectAuditResponse() { }
    }
}
