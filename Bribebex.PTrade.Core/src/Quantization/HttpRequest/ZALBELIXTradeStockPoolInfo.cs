/*
 * Summarises a stock pool: three integer stock counts, two latest-update trading days kept as
 * strings, an integer day count, and an integer type selector.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXTradeStockPoolInfo
    {
        public int before_stocks { set; get; }   //历史个股数量
        public int handle_stocks { set; get; }   //手动买卖个股数
        public int custom_stocks { set; get; }   //自定义个股数量
        public string before_date { set; get; }   //历史个股最近更新交易日
        public int before_day { set; get; }   //历史个股更新天数
        public int before_type { set; get; }   //历史个股指标类型 0 平均涨停概率和板块热度排序  1 个股涨停概率排序
        public string handle_date { set; get; }   //手动买卖个股最近更新交易日
    }
}
