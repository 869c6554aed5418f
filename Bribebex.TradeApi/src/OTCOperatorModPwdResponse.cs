/*
 * Reply to an operator password change; it adds no members to Response.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorModPwdResponse:Response
    {
        public OTCOperatorModPwdResponse(){}
    }
}
