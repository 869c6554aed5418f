namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务响应-询价成交确认查询响应
    /// </summary>
    /// <seealso cref="Bribebex.TradeApi.Response" />
    public class IntentionUnconfirmedCodeQryResponse : Response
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
        /// 询价编码
        /// </summary>
        /// <value>
        /// The compact identifier.
        /// </value>
        public string CompactId { get; set; }

        /// <summary>
        /// 交易所类别
        /// </summary>
        /// <value>
        /// The type of the exchange.
        /// </value>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 对手方机构全称
        /// </summary>
        /// <value>
        /// Name of the original organization.
        /// </value>
        public string RivalOrgName { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        /// <value>
        /// The code identifier.
        /// </value>
        public string StockCode { get; set; }

        /// <summary>
        /// 报价结果面值
        /// </summary>
        /// <value>
        /// The inqy RSLT amount.
        /// </value>
        public double InqyRsltAmount { get; set; }

        /// <summary>
        /// 报价结果期限
        /// </summary>
        /// <value>
        /// The inqy RSLT term.
        /// </value>
        public int InqyRsltTerm { get; set; }

        /// <summary>
        /// 报价结果利率
        /// </summary>
        /// <value>
        /// The inqy RSLT rate.
        /// </value>
        public double InqyRsltRate { get; set; }

        /// <summary>
        /// 指定交割日期
        /// </summary>
        /// <value>
        /// The dsgn trade date.
        /// </value>
        public int DsgnTradeDate { get; set; }

        /// <summary>
        /// 提前改制日期
        /// </summary>
        /// <value>
        /// The ahed fins date.
        /// </value>
        public int AhedFinsDate { get; set; }

        /// <summary>
        /// 业务操作分类
        /// </summary>
        /// <value>
        /// The business operate class.
        /// </value>
        public int BusinessOperateClass { get; set; }

        /// <summary>
        /// 询价成交编号
        /// </summary>
        /// <value>
        /// The order identifier.
        /// </value>
        public string OrderId { get; set; }

        /// <summary>
        /// 报价方备注
        /// </summary>
        /// <value>
        /// The ext system memo.
        /// </value>
        public string ExtSystemMemo { get; set; }

        /// <summary>
        /// 对手方联系人名称
        /// </summary>
        /// <value>
        /// The rival contact.
        /// </value>
        public string RivalContact { get; set; }

        /// <summary>
        /// 证券简称
        /// </summary>
        /// <value>
        /// Name of the code.
        /// </value>
        public string StockName { get; set; }

        /// <summary>
        /// 对手方电话
        /// </summary>
        /// <value>
        /// The rival phone.
        /// </value>
        public string RivalPhone { get; set; }

        /// <summary>
        /// 外部请求编码
        /// </summary>
        /// <value>
        /// The ext request no.
        /// </value>
        public string ExtRequestNo { get; set; }
    }
}
