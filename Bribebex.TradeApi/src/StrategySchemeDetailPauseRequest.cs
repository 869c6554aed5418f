/*
 * Carries a pause request for one scheme detail of a user, named by SchemeNo, SchemeDetailNo and
 * StrategyNo; the constructor passes the user to Request and, when the user's ClientId has no
 * entry in the inherited allDisableControls table, adds one with a null value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class StrategySchemeDetailPauseRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategySchemeDetailPauseRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        public string SchemeNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string SchemeDetailNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// StrategyNo is an int, so unset it is 0.
        /// </summary>
        public int StrategyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
