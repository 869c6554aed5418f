using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询合约类型信息
    /// </summary>
    public class FutuQryContractTypeRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuQryContractTypeRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约类型
        /// </summary>
        public string ContractType { get; set; }

        /// <summary>
        /// 合约种类
        /// </summary>
        public string ContractKind { get; set; }
    }
}
