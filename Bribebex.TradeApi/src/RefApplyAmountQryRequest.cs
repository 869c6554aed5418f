using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 标的证券可申请数量请求类
    /// </summary>
    public class RefApplyAmountQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyAmountQryRequest(IUser user):base(user){}
        /// <summary>
        /// 偿还方式
        /// </summary>
        /// <remarks>字段长度（1）<br/>必填<br/>数据格式：<br/>R=买券还券<br/>1=卖券还款<br/></remarks>
        public string RefpreapplyMode {get;set;}

        /// <summary>
        /// 沪深市场
        /// </summary>
        /// <remarks>字段长度（1）<br/>必填<br/>数据格式：0=沪A<br/>1=深A</remarks>
        public string ExchangeType {get;set;}

        /// <summary>
        /// 证券代码
        /// </summary>
        /// <remarks>字段长度（6）<br/>必填</remarks>
        public string StockCode {get;set;}

        public string ApplyType { get; set; }
        public string BrokerNo { get; set; }
        public string CreditId { get; set; }
        public string StockAccount { get; set; }
    }
}
