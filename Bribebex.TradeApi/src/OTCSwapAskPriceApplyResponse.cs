/*
 * Reply to an ask-price apply; it implements IResponse directly and keeps its own int error code
 * and error text.
 */
namespace Bribebex.TradeApi
{
    public class OTCSwapAskPriceApplyResponse : IResponse
    {

        public int InitDate { get; set;}

        public int SerialNo { get; set;}

        //期转出引出行编号
        public string OptquoteNo { get; set;}

        public int ErrorNo { get; set;}

        public string ErrorInfo { get; set;}



        public OTCSwapAskPriceApplyResponse()
        {
        }
    }
}
