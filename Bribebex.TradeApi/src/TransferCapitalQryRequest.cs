/*
 * Adds no data of its own; the request carries only the user passed to the base Request.
 */
namespace Bribebex.TradeApi {

    public class TransferCapitalQryRequest : Request {

        public TransferCapitalQryRequest(IUser user) : base(user) {
        }
    }
}
