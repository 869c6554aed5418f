using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// [S]融出方意向申报查询响应
    /// </summary>
    public class IntentionLendCodeQryResponse : Response
    {
        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get;set;}
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get;set;}
        /// <summary>
        /// 申报日期
        /// </summary>
        public int BusinessDate { get;set;}
        /// <summary>
        /// 过期日期
        /// </summary>
        public int ExpireDate { get;set;}
        /// <summary>
        /// 有效日期
        /// </summary>
        public int ValidDate { get;set;}
        /// <summary>
        /// 申报数量
        /// </summary>
        public int Amount { get;set;}
        /// <summary>
        /// 成交数量
        /// </summary>
        public int MatchAmount { get;set;}
        /// <summary>
        /// 融出利率
        /// </summary>
        public double EntrustRate { get;set;}
        /// <summary>
        /// 金额/数量类型
        /// </summary>
        public int RefcArpMode { get;set;}
        /// <summary>
        /// 成交概率
        /// </summary>
        public double DealProb { get;set;}
        /// <summary>
        /// 融出期限
        /// </summary>
        public int EntrustTerm { get;set;}
        /// <summary>
        /// 关联撮合池类型
        /// </summary>
        public int RefcTradePoolType { get;set;}
        /// <summary>
        /// 是否解除冻结标志
        /// </summary>
        public string ListFlag { get;set;}
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get;set;}
        /// <summary>
        /// 预计上市日期
        /// </summary>
        public int ExpectedListDate { get;set;}
        /// <summary>
        /// 关联报价明细编号
        /// </summary>
        public int RefcQuotDtlId { get;set;}
        /// <summary>
        /// 发布人名称
        /// </summary>
        public string PublishOrgName { get;set;}
        /// <summary>
        /// 未成交数量
        /// </summary>
        public int UnMatchAmount { get;set;}
        /// <summary>
        /// 是否有效标志
        /// </summary>
        public string ValidFlag { get;set;}
        /// <summary>
        /// 融出资金账号
        /// </summary>
        public string PositionStr { get;set;}
        /// <summary>
        /// 发布类型
        /// </summary>
        public int IptsQuoteType { get;set;}
        public double TotalAmount { get; set; }
        public double FcstMatchAmount { get; set; }
    }
}
