/*
 * Carries an operator code and raw byte data over Response.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorStationSetResponse:Response
    {



        //操作员编码
        public string OperatorNo { get; set;}

        //操作员基本信息
        public byte[] SettleClob { get; set;}






        public OTCOperatorStationSetResponse()
        {
        }
    }
}
