namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券额度调整撤销响应
    /// </summary>
    public class MarginQuoteAdjustWithdrawResponse : EntrustResponse
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorNo { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
    }
}
