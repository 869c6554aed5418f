using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// [S]约定收回申报查询响应
    /// </summary>
    public class IntentionConferQryResponse : Response
    {
        /// <summary>
        /// 资金帐户号
        /// </summary>
        public string PositionStr { get;set;}
        /// <summary>
        /// 申报询价编号
        /// </summary>
        public int InquireResultId { get;set;}
        /// <summary>
        /// 申报日期
        /// </summary>
        public int BusinessDate { get;set;}
        /// <summary>
        /// 合约编号
        /// </summary>
        public string CompactId { get;set;}
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get;set;}
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get;set;}
        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get;set;}
        /// <summary>
        /// 对方营业部名称
        /// </summary>
        public string RivalOrgName { get;set;}
        /// <summary>
        /// 询价结果金额
        /// </summary>
        public double InqyRsltAmount { get;set;}
        /// <summary>
        /// 询价结果期限
        /// </summary>
        public int InqyRsltTerm { get;set;}
        /// <summary>
        /// 询价结果利率
        /// </summary>
        public double InqyRsltRate { get;set;}
        /// <summary>
        /// 约定回购日期
        /// </summary>
        public int DsgnTradeDate { get;set;}
        /// <summary>
        /// 预计到期日期
        /// </summary>
        public int AhedFinsDate { get;set;}
        /// <summary>
        /// 专用通道约定收回方编号
        /// </summary>
        public string CbpconferId { get;set;}
        /// <summary>
        /// 业务操作类型
        /// </summary>
        public int BusinessOperateClass { get;set;}
        /// <summary>
        /// 合同编号
        /// </summary>
        public string OrderId { get;set;}
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get;set;}
        /// <summary>
        /// 外部系统备用字段
        /// </summary>
        public string ExtSystemMemo { get;set;}
        /// <summary>
        /// 对手联系人
        /// </summary>
        public string RivalContact { get;set;}
        /// <summary>
        /// 对手联系电话
        /// </summary>
        public string RivalPhone { get;set;}
        /// <summary>
        /// 询价结果日期
        /// </summary>
        public int InqyRsltDate { get;set;}
        /// <summary>
        /// 询价结果时间
        /// </summary>
        public int InqyRsltTime { get;set;}
        /// <summary>
        /// 申报编号创建日
        /// </summary>
        public int ApptNoCrtDate { get;set;}
        /// <summary>
        /// 申报编号创建时间
        /// </summary>
        public int ApptNoCrtTime { get;set;}
    }
}
