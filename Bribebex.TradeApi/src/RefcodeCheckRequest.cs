using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 核券请求请求类定义
    /// </summary>
    public class RefcodeCheckRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefcodeCheckRequest(IUser user):base(user){}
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

        public string CreditID { get; set; }
        public string MarketNo { get; set; }
    }
}
