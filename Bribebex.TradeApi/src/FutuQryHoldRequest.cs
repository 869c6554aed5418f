/*
 * Holds futures position query parameters for one user; both filter strings stay null unless set.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询持仓
    /// </summary>
    public class FutuQryHoldRequest : FutuRequest
    {
        public FutuQryHoldRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }
        public string ExchangeType { get; set; }
    }
}
