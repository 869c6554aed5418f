/*
 * Carries a strategy query for one user, with StrategyNo as an int and AlgoType as a char; the
 * constructor passes the user to Request and reserves the user's ClientId in allDisableControls if
 * absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class StrategyInfoQryRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyInfoQryRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        public int StrategyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// Left unset, AlgoType is '\0'.
        /// </summary>
        public char AlgoType { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
