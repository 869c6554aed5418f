/*
 * Stock-side order record. It extends OrderInfo with a Handicap value and a dictionary of
 * StockEntrustQueryResponse objects keyed by int, which the constructor creates empty.
 */
using SELLAFEN.Common;
using System.Collections.Generic;
using System.Diagnostics;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class StockOrderInfo : OrderInfo
    {

        /// <summary>
        /// A public field, so callers may replace it or set it to null.
        /// </summary>
        public Dictionary<int, StockEntrustQueryResponse> dictionary;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Handicap _handicap;

        public Handicap handicap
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

        public StockOrderInfo()
        {
            this.dictionary = new Dictionary<int, StockEntrustQueryResponse>();
        }

       
    }
}
