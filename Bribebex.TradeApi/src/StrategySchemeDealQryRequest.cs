/*
 * Carries a deal query for one user, keyed by StrategyNo and SchemeNo with PositionStr alongside;
 * the constructor passes the user to Request and reserves the user's ClientId in the inherited
 * allDisableControls table when it has no entry yet.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class StrategySchemeDealQryRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategySchemeDealQryRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        public int StrategyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string SchemeNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// PositionStr is a string that stays null unless a caller sets it.
        /// </summary>
        public string PositionStr { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
