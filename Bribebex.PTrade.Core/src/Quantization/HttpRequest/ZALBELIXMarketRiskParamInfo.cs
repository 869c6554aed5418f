/*
 * Holds market-wide risk inputs: an int switch, a decimal ratio, up and down limit counts, and
 * three index change values kept as strings rather than numbers.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXMarketRiskParamInfo
    {
        public int market_switch { set; get; }   //市场状态开关
        public decimal long_short_ratio { set; get; }   //多空比率
        public int up_limit_num { set; get; }   //日内七点的涨停数
        public int down_limit_num { set; get; }   //日内七点的跌停数
        public string sh_change { set; get; }   //日内七点的上证指数涨跌幅
        public string sz_change { set; get; }    //日内七点的深证成指涨跌幅
        public string cy_change { set; get; }    //日内七点的创业板指涨跌幅
    }
}
