namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务响应-客户端发送询价成交确认查询请求
    /// </summary>
    /// <seealso cref="Bribebex.TradeApi.Response" />
    public class IntentionOfferConfirmQryResponse : Response
    {
        /// <summary>
        /// 岗位编码
        /// </summary>
        /// <value>
        /// The position string.
        /// </value>
        public string PositionStr { get; set; }

        /// <summary>
        /// 查询结果编码
        /// </summary>
        /// <value>
        /// The inquire result id.
        /// </value>
        public int InquireResultId { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        /// <value>
        /// The business date.
        /// </value>
        public int BusinessDate { get; set; }

        /// <summary>
        /// 外部请求编码
        /// </summary>
        /// <value>
        /// The ext request no.
        /// </value>
        public string ExtRequestNo { get; set; }

        /// <summary>
        /// 报价确认结果
        /// </summary>
        /// <value>
        /// The quote confirm result.
        /// </value>
        public int QuoteConfirmResult { get; set; }
    }
}
