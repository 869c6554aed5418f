using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 归还申请上报请求类
    /// </summary>
    public class RefApplyExtRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyExtRequest(IUser user):base(user){}
        /// <summary>
        /// 合约Id
        /// </summary>
        /// <remarks>字段长度（10）<br/>必填</remarks>
        public string CashcompactId {get;set;}

        public string BrokerNo { get; set; }
        public int BusinessCount { get; set; }
        public string CreditId { get; set; }
        public string StockAccount { get; set; }
    }
}
