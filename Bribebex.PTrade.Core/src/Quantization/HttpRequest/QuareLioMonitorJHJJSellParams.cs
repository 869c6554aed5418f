/*
 * Holds sell settings for one stock with no logic: status, value-rate, premium-price and morning
 * and afternoon time fields as strings, and only the rate as a double.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class QuareLioMonitorJHJJSellParams
    {
        public string stock { set; get; }
        public string ob_status { set; get; }
        public string status { set; get; }
        public string jhjj_value_rate_info { set; get; }
        public string jhjj_sell_premium_price { set; get; }
        public string jhjj_sell_am_time { set; get; }
        public string jhjj_sell_pm_time { set; get; }
        public double jhjj_sell_rate { set; get; }  
    }
}
