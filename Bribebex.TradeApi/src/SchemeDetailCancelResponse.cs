/*
 * Reports a scheme detail cancel result as an error number and text, the scheme and instrument
 * codes, and a per-item status list.
 */
namespace Bribebex.TradeApi
{
    public class SchemeDetailCancelResponse : IResponse
    {
        public int ErrorNo { get; set; }
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeCode { get; set; }
        /// <summary>
        /// 标的编号
        /// </summary>
        public string SchemeInsCode { get; set; }
        /// <summary>
        /// No constructor fills this list, so it is null until assigned.
        /// </summary>
        public System.Collections.Generic.List<SchemeDetailCancelStatus> SchemeDetailCancelStatusOBJ { get; set; }
    }
}
