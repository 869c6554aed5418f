/*
 * Names the contract whose sub-contract types are being queried. The id is kept exactly as set.
 */
namespace Bribebex.TradeApi
{
    public class SwapSubContractTypeQryRequest : Request
    {
        public SwapSubContractTypeQryRequest(IUser user)
            : base(user)
        {
        }

        // 合约标识
        private string _contractId;
        public string ContractId
        {
            get { return _contractId; }
            set { _contractId = value; }
        }
    }
}
