using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 续费请求类
    /// </summary>
    public class RefApplySloRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplySloRequest(IUser user):base(user){}
        /// <summary>
        /// 偿还方式
        /// </summary>
        /// <remarks>字段长度（1）<br/>必填<br/>数据格式：<br/>R=买券还券<br/>1=卖券还款<br/></remarks>
        public string RefpreapplyMode {get;set;}

        /// <summary>
        /// 提请开始日期
        /// </summary>
        /// <remarks>字段长度（8）<br/>必填<br/>格式YYYYMMDD<br/>取值>=T+1</remarks>
        public int StartDate {get;set;}

        /// <summary>
        /// 提请结束日期
        /// </summary>
        /// <remarks>字段长度（8）<br/>必填<br/>格式：YYYYMMDD<br/>取值>=起始日期</remarks>
        public int EndDate {get;set;}

        /// <summary>
        /// 沪深市场
        /// </summary>
        /// <remarks>字段长度（1）<br/>必填<br/>数据格式：<br/>0=沪A<br/>1=深A</remarks>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        /// <remarks>字段长度（6）<br/>必填</remarks>
        public string StockCode {get;set;}

        /// <summary>
        /// 续费天数
        /// </summary>
        /// <remarks>字段长度（3）<br/>必填</remarks>
        public int RefTerm {get;set;}

        /// <summary>
        /// 申请数量
        /// </summary>
        /// <remarks>字段长度（16）<br/>必填</remarks>
        public int EntrustAmount {get;set;}

        /// <summary>
        /// 内部编码
        /// </summary>
        /// <remarks>字段长度（10）<br/>必填</remarks>
        public string QuoteNo {get;set;}
        public string BrokerNo { get; set; }
        public int BusinessAmount { get; set; }
        public string CloseType { get; set; }
        public string CreditId { get; set; }
        public string EntrustLbound { get; set; }
        public double EntrustPrice { get; set; }
        public string EntrustUbound { get; set; }
        public string MarketNo { get; set; }
        public string StockAccount { get; set; }
        public string StockBsFlag { get; set; }
    }
}
