/*
 * Carries a scheme detail build request for one user: SchemeNo, SchemeDetailNo and StrategyNo name
 * the detail, and eight more string properties hold its settings. The constructor passes the user
 * to Request and adds the user's ClientId to allDisableControls only if it is missing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class StrategySchemeDetailBuildRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategySchemeDetailBuildRequest(IUser user): base(user) {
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
        
        public int StrategyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

        /// <summary>
        /// These eight are plain auto-properties without NoInlining, and all are strings, even
        /// CashOrderCount, CashValue and StockOrderCount, so a caller supplies them as text and
        /// nothing here parses or checks them.
        /// </summary>
        public string BegELTime { get; set; }
        public string CashOrderCount { get; set; }
        public string CashValue { get; set; }
        public string EndELTime { get; set; }
        public string NeedAuth { get; set; }
        public string StockCode { get; set; }
        public string StockOrderCount { get; set; }
        public string TurnoverCheck { get; set; }
    }
}
