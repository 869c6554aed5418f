namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化实时日志信息
    /// </summary>
    public class QuantizationTradeLogInfo
    {
        /// <summary>
        /// 实时日志信息
        /// </summary>
        public string logArr { get; set; }

        /// <summary>
        /// 满足offset条件的最上一条数据编号+1
        /// </summary>
        public int offset { get; set; }
    }
}
