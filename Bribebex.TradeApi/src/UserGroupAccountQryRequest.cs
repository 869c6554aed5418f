/*
 * Defines no fields; the request carries only the user given to the base Request.
 */
namespace Bribebex.TradeApi {

    public class UserGroupAccountQryRequest : Request {

        public UserGroupAccountQryRequest(IUser user) : base(user) {
        }
    }
}
