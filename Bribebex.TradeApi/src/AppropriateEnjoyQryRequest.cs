/*
 * Defines a query request whose constructor passes the user to the base Request and fixes its name
 * and number.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class AppropriateEnjoyQryRequest : Request
    {
        public AppropriateEnjoyQryRequest(IUser user) : base(user)
        {
            base.RequestName = "AppropriateEnjoyQuery";
            base.RequestNo = "020032"; 
        }        
    }
}
