/*
 * Reply to withdrawing an OTC direct sale; adds no members to Response.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销撤单-应答
    /// </summary>
    public class OTCDirectWithdrawResponse : Response
    {
        public OTCDirectWithdrawResponse() { }
    }
}
