/*
 * Carries the inputs of one query request for a user: the constructor hands the user to Request
 * and reserves a slot for that user's ClientId in the inherited allDisableControls table, and the
 * two properties hold whatever values the caller sets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class SHReductionQryRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SHReductionQryRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        public string PositionStr { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// An unset RequestNum stays at the int default of 0.
        /// </summary>
        public int RequestNum { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
