using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询合约信息
    /// </summary>
    public class FutuQryContractCodeRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuQryContractCodeRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 合约类型
        /// </summary>
        public string ContractType { get; set; }

        /// <summary>
        /// 合约代码 
        /// </summary>
        public string ContractCode { get; set; }
    }
}
