using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 可申请合约查询请求类
    /// </summary>
    public class RefApplyCompactQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyCompactQryRequest(IUser user):base(user){}
        public string BrokerNo { get; set; }
        public string DateEnd { get; set; }
        public string DateFlag { get; set; }
        public string DateStart { get; set; }
        public string ExchangeType { get; set; }
        public char QueryDirection { get; set; }
        public char RefcompactStatus { get; set; }
        public string StockAccount { get; set; }
        public string StockCode { get; set; }
    }
}
