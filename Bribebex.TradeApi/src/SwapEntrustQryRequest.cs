/*
 * Request with six string properties: contract id, exchange type, security code, order id,
 * position string and request number. Each stays null until the caller assigns it.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapEntrustQryRequest : Request
    {
        public SwapEntrustQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public string ExchangeType { get; set; }

        public string SecurityCode { get; set; }

        public string OrderId { get; set; }

        public string PositionStr { get; set; }

        public string RequestNum { get; set; }
    }
}
