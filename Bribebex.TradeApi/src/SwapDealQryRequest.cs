/*
 * Request with five string properties (contract id, exchange type, order id, position string and
 * request number); any left unset stays null.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapDealQryRequest : Request
    {
        public SwapDealQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public string ExchangeType { get; set; }

        public string OrderId { get; set; }

        public string PositionStr { get; set; }

        public string RequestNum { get; set; }
    }
}
