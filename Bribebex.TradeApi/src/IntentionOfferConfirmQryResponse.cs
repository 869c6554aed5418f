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
        public string CompactId { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string ExchangeType { get; set; }
        public string RivalOrgName { get; set; }
        public double InqyRsltAmount { get; set; }
        public int InqyRsltTerm { get; set; }
        public double InqyRsltRate { get; set; }
        public int DsgnTradeDate { get; set; }
        public int AhedFinsDate { get; set; }
        public string CbpconferId { get; set; }
        public int BusinessOperateClass { get; set; }
        public string OrderId { get; set; }
        public string Remark { get; set; }
        public string ExtSystemMemo { get; set; }
        public string RivalContact { get; set; }
        public string RivalPhone { get; set; }
        public int InqyRsltDate { get; set; }
        public int InqyRsltTime { get; set; }
        public int ApptNoCrtDate { get; set; }
        public int ApptNoCrtTime { get; set; }
        public int InqyBusinessType { get; set; }
    }
}
