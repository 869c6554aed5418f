/*
 * Adds a business serial number and an error text and code to EntrustResponse, as plain settable
 * properties with no validation.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券额度调整提交响应
    /// </summary>
    public class MarginQuoteAdjustResponse : EntrustResponse
    {
        /// <summary>
        /// 业务流水
        /// </summary>
        public string SerialNo { get; set; }
        public string ErrorInfo { get; set; }
        public int ErrorNo { get; set; }
    }
}
