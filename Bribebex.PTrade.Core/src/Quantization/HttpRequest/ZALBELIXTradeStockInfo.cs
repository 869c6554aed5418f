/*
 * Describes one stock with six string fields: a code, a name and four grouping labels named as
 * they stand.
 */
using System.Net.Http;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXTradeStockInfo
    {
        public string code { set; get; } //个股代码
        public string name { set; get; } //个股名称
        public string HY { set; get; }   //所属行业
        public string DY { set; get; }   //所属地域
        public string model { set; get; }   //所属板块
        public string GN { set; get; }   //所属概念
    }
}
