/*
 * Reports a forced scheme cancel result as an error number, error text and the scheme code.
 */
namespace Bribebex.TradeApi
{
    public class SchemeForceCancelResponse : IResponse
    {
        public int ErrorNo { get; set; }
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeCode { get; set; }
    }
}
