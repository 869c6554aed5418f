using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询成交
    /// </summary>
    public class FutuQryDealRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="user"></param>
        public FutuQryDealRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 合约代码 
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }
    }
}
