/*
 * Response carrying only a serial number, held in a plain backing field.
 */
namespace Bribebex.TradeApi
{
    public class NetValueAnalysisResponse : IResponse
    {
        private int serialNo;
        public int SerialNo { get => serialNo; set => serialNo = value; }
    }
}
