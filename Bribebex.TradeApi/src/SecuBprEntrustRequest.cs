/*
 * Collects the fields of one entrust request for a user as plain settable properties. The
 * constructor passes the user to Request and makes sure the inherited allDisableControls table has
 * an entry for the user's ClientId; a caller then fills in the properties. No property checks or
 * converts its value, so anything left unset keeps its type's default: null for strings, 0 for
 * numbers and '\0' for chars.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi {
    public class SecuBprEntrustRequest : Request {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecuBprEntrustRequest(IUser user): base(user) {
            // Only a missing ClientId is added, with a null value, so a second request for the
            // same client neither adds the key again nor replaces what an earlier one stored
            // there.
            if (!allDisableControls.ContainsKey(user.ClientId))
                allDisableControls.Add(user.ClientId, null);
        }

        /// <summary>
        /// Every accessor here is marked NoInlining, so the JIT keeps each get and set as its own
        /// method call instead of folding it into the caller.
        /// </summary>
        public string ExchangeType { 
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
        
        public string StockAccount { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// EntrustAmount is a whole number, while EntrustBalance is a double and ExpireYearRate a
        /// decimal; none of them is checked for sign or range here.
        /// </summary>
        public int EntrustAmount { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public double EntrustBalance { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public char EntrustBs { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        /// <summary>
        /// Dates in this class, RepurchaseDate and OrigEntrustDate, are plain ints, so an unset one
        /// reads as 0.
        /// </summary>
        public int RepurchaseDate { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public decimal ExpireYearRate { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string EntrustProp { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public char BprsrcStatus { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string OrigCbpconferId { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public int OrigEntrustDate { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string OppoAgency { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string OppoTraderId { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string OppoAgencyName { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }
        
        public string TraderId { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

        /// <summary>
        /// TraderId and AgencyNo are separate strings from the Oppo fields above, and nothing here
        /// ties one group to the other.
        /// </summary>
        public string AgencyNo { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

        public string Remark { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set; 
        }

    }
}
