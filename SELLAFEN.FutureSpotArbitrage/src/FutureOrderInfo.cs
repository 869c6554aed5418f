/*
 * Holds the futures-side order record. It inherits the shared amount, status, code and identity
 * fields from OrderInfo. It adds a FutureHandicap value, an EntrustBS value, a FuturesDirection
 * and a dictionary of FutureEntrustQueryResponse objects keyed by string.
 */
using SELLAFEN.Common;
using System.Collections.Generic;
using System.Diagnostics;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class FutureOrderInfo : OrderInfo
    {

        /// <summary>
        /// This is a public field, not a property. The constructor creates it empty so callers can
        /// add to it without a null check, but any code may replace it, including with null.
        /// </summary>
        public Dictionary<string, FutureEntrustQueryResponse> dictionary;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FutureHandicap _handicap;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EntrustBS _entrustBS;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FuturesDirection _futureDirection;

        public FutureHandicap handicap
        {
            get
            {
                return this._handicap;
            }
            set
            {
                this._handicap = value;

            }
        }

        public EntrustBS EntrustBS
        {
            get
            {
                return this._entrustBS;
            }
            set
            {
                this._entrustBS = value;
            }
        }

        public FuturesDirection FutureDirection
        {
            get
            {
                return this._futureDirection;
            }
            set
            {
                this._futureDirection = value;
            }
        }

        /// <summary>
        /// Only the dictionary is created here. The handicap, EntrustBS and FutureDirection keep
        /// their type defaults until they are set.
        /// </summary>
        public FutureOrderInfo()
        {
            this.dictionary = new Dictionary<string, FutureEntrustQueryResponse>();
        }

       
    }
}
