/*
 * Carries one strategy as three strings: an identifier, a name and its content text.
 */
using System.Net.Http;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    //量化策略
    public class ZALBELIXCommonStrategyInfo
    {
        public string id { set; get; } //策略唯一编码
        public string name { set; get; } //策略名称
        public string content { set; get; } //策略内容
    }
}
