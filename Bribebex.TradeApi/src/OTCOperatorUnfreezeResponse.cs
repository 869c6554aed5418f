/*
 * Reply to unfreezing an OTC operator; adds no members to Response.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC操作员解冻-应答
    /// </summary>
    public class OTCOperatorUnfreezeResponse : Response
    {
        public OTCOperatorUnfreezeResponse() { }
    }
}
