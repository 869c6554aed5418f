using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 归还申请撤销查询请求类
    /// </summary>
    public class RefApplyEntrustQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyEntrustQryRequest(IUser user):base(user){}
        public string BrokerNo { get; set; }
        public string DateEnd { get; set; }
        public string DateStart { get; set; }
        public string StockAccount { get; set; }
    }
}
