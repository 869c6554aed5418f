/*
 * Reply to an ask-price withdraw; it carries only an error code and error text, with the code
 * typed as string.
 */
namespace Bribebex.TradeApi
{
    public class OTCSwapAskPriceWithdrawResponse:IResponse
    {
        
        //返回码

        public string ErrorNo { get; set;}
        
        //错误信息

        public string ErrorInfo { get; set;}
        
    
        public OTCSwapAskPriceWithdrawResponse()
        {
        }
    }
}
