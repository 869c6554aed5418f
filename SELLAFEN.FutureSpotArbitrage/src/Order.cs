/*
 * Plain data holder that pairs a code and a market with an integer amount. The getters and setters
 * only store and return the backing fields, with no checks on null strings or negative amounts.
 */
using System.Diagnostics;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class Order
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _market;

        /// <summary>
        /// Amount is an int with no range check, so zero or negative values are stored as given.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _amount;

        public string Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
            }
        }

        public string Market
        {
            get
            {
                return this._market;
            }
            set
            {
                this._market = value;
            }
        }

        public int Amount
        {
            get
            {
                return this._amount;
            }
            set
            {
                this._amount = value;
            }
        }
    }
}
