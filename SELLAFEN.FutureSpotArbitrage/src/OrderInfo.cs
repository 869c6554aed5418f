/*
 * Base record shared by the stock and futures orders. It holds target, business and on-trading
 * amounts, a one-character status, tradeable and finished flags, code and market, an entrust
 * number, an offset and the trade category. Every property passes straight through to its private
 * field, with no validation or derived values. Any consistency between the amounts, the flags and
 * the status is therefore left to the code that sets them. OrderType is the field that
 * OrderAction.CheckMethod overwrites.
 */
using SELLAFEN.Common;
using System.ComponentModel;
using System.Diagnostics;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class OrderInfo 
    {
        /// <summary>
        /// The amounts are plain ints, with no checks between them and no checks against zero or
        /// negative values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _targetAmount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _businessAmount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _onTradingAmount;

        /// <summary>
        /// Stored as a char that stays '\0' until assigned. No set of allowed values is enforced
        /// here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private char _status;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isTradeAble;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isFinish;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _market;

        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _entrustNo;

        /// <summary>
        /// An int with no range check; it defaults to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _offset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ArbitrageTradeCategoriesEnum _orderType;

        public int TargetAmount
        {
            get
            {
                return this._targetAmount;
            }
            set
            {
                this._targetAmount = value;
            }
        }

        public int BussinessAmount
        {
            get
            {
                return this._businessAmount;
            }
            set
            {
                this._businessAmount = value;
            }
        }

        public int OnTradingAMount
        {
            get
            {
                return this._onTradingAmount;
            }
            set
            {
                this._onTradingAmount = value;
            }
        }

        public char status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }

      
        public bool IsTradeAble
        {
            get
            {
                return this._isTradeAble;
            }
            set
            {
                this._isTradeAble = value;
            }
        }

        /// <summary>
        /// DefaultValue(false) is only metadata for designers and serializers and does not set the
        /// field. The field starts false simply because bool fields default to false.
        /// </summary>
        [DefaultValue(false)]
        public bool IsFinish
        {
            get
            {
                return this._isFinish;
            }
            set
            {
                this._isFinish = value;
            }
        }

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

     

        public int EntrustNo
        { 
            get
            {
                return this._entrustNo;
            }
            set
            {
                this._entrustNo = value;
            }
        }

        public int Offset
        {
            get
            {
                return this._offset;
            }
            set
            {
                this._offset = value;
            }
        }

        /// <summary>
        /// Holds the enum's zero value until it is set directly or through CheckMethod.
        /// </summary>
        public ArbitrageTradeCategoriesEnum OrderType
        {
            get
            {
                return this._orderType;
            }
            set
            {
                this._orderType = value;
            }
        }
    }
}
