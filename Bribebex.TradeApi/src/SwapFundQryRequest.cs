/*
 * Request that holds a contract id and a money type as strings; both are null until set.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapFundQryRequest : Request
    {
        public SwapFundQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public string MoneyType { get; set; }
    }
}
