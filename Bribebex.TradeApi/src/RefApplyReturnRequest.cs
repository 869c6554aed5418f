using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 授权还券归还申请上报请求类
    /// </summary>
    public class RefApplyReturnRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyReturnRequest(IUser user):base(user){}
        /// <summary>
        /// 合约Id
        /// </summary>
        /// <remarks>本地文件返回</remarks>
        public string CashcompactId {get;set;}

        public string BrokerNo { get; set; }
        public int BusinessCount { get; set; }
        public string CreditId { get; set; }
        public string StockAccount { get; set; }
    }
}
