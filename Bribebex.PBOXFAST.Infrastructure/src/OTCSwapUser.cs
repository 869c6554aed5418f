/*
 * Presents a user's TradeApi member typed as IOTCSwapApi, so callers get swap operations without
 * casting it themselves.
 */
using QUABERIX.Component.Quote;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using System.Resources;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Config;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class OTCSwapUser : User
    {
        public IOTCSwapApi Api
        {
            get
            {
                // Returns null when TradeApi is null, and throws InvalidCastException if TradeApi
                // holds an object that does not implement IOTCSwapApi.
                return (IOTCSwapApi)TradeApi;
            }
            set
            {
                TradeApi = value;
            }
        }
    }
}
