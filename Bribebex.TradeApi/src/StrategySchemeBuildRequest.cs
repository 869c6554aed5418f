/*
 * Carries the scheme number and strategy number of a scheme build request for one user; the
 * constructor passes the user to Request and, only when missing, adds the user's ClientId with a
 * null value to the inherited allDisableControls table.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class StrategySchemeBuildRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategySchemeBuildRequest(IUser user): base(user) {
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        public string SchemeNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public int StrategyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
