/*
 * Request with five string properties: contract id, exchange type, security code, position string
 * and request number. Any left unset stays null.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapPositionQryRequest : Request
    {
        public SwapPositionQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public string ExchangeType { get; set; }

        public string SecurityCode { get; set; }

        public string PositionStr { get; set; }

        public string RequestNum { get; set; }
    }
}
