/*
 * Holds what an ETF withdraw request needs for one user: EntrustNo, StockCode and ExchangeType.
 * The constructor passes the user to Request and adds the user's ClientId, with a null value, to
 * the inherited allDisableControls table only when that key is missing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class SecuETFWithdrawRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecuETFWithdrawRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        /// <summary>
        /// Each accessor is NoInlining, so it stays a separate call.
        /// </summary>
        public string EntrustNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string StockCode { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string ExchangeType { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
