/*
 * Holds what a withdraw request needs for one user: EntrustNo, ExchangeType and StockAccount as
 * strings, with the constructor passing the user to Request and adding the user's ClientId to the
 * inherited allDisableControls table when it is not there yet.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class SecuBprWithdrawRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecuBprWithdrawRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        /// <summary>
        /// All three properties are strings, so an unset one reads as null.
        /// </summary>
        public string EntrustNo { 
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
        
        public string StockAccount { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
