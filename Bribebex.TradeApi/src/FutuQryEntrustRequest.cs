using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询委托
    /// </summary>
    public class FutuQryEntrustRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="user"></param>
        public FutuQryEntrustRequest(IUser user) : base(user)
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
        public string OrderSysId { get; set; }
    }
}
