/*
 * Holds board-state filter inputs with no logic: an int switch, decimal rates and ratios, and
 * integer volume and limit-up counts.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class GoodStateBlockParamInfo
    {
        public int block_switch { set; get; }   //板块状态
        public decimal change_rate { set; get; }
        public decimal rise_speed { set; get; }
        public decimal vol_ratio { set; get; }
        public decimal turnover_ratio { set; get; }
        public int volume { set; get; }
        public decimal long_short_ratioe { set; get; }

        public int up_limit_num { set; get; }   //日内七点的涨停数
    }
}
