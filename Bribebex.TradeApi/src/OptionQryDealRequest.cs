/*
 * Carries the parameters of an option deal query: market, option account, option code, underlying
 * stock code, and three single-char switches for sort direction, query mode and query type. The
 * constructor hands the user to Request, then gives the three switches and the inherited AssetProp
 * fixed defaults. A request built with nothing else set therefore still carries a value for every
 * switch. The filter strings stay null until the caller assigns them.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权成交查询请求。
    /// </summary>
    public class OptionQryDealRequest : Request
    {
        #region 字段声明

        /// <summary>
        /// 交易市场
        /// </summary>
        private string _ExchangeType;
        /// <summary>
        /// 期权账户
        /// </summary>
        private string _OptionAccount;

        /// <summary>
        /// 期权代码
        /// </summary>
        private string _OptionCode;
        /// <summary>
        /// 股票代码
        /// </summary>
        private string _StockCode;

        /// <summary>
        ///  排序方向。
        /// </summary>
        private char _SortDirection;

        /// <summary>
        /// 查询方式。
        /// </summary>
        private char _QueryMode;
        /// <summary>
        /// 查询类型
        /// </summary>
        private char _QueryType;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryDealRequest(IUser user)
            : base(user)
        {
            // Uses the same AssetProp default as the entrust and max-quantity requests, so queries
            // and orders built with defaults share it.
            AssetProp = 'B';
            // The switches are chars set to digit characters. An override must also be a character
            // such as '1', because (char)1 is a different value and a plain int literal will not
            // convert to char without a cast.
            SortDirection = '0';
            QueryMode = '0';
            QueryType = '1';
        }
        #endregion

        #region  属性

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _ExchangeType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _ExchangeType = value; }
        }
        /// <summary>
        /// 期权账户
        /// </summary>
        public string OptionAccount { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionAccount; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionAccount = value; }
        }

        /// <summary>
        /// 期权代码
        /// </summary>
        public string OptionCode { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OptionCode; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _OptionCode = value; }
        }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _StockCode; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _StockCode = value; }
        }
        /// <summary>
        ///  排序方向。
        /// </summary>
        public char SortDirection { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _SortDirection; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _SortDirection = value; }
        }

        /// <summary>
        /// 查询方式。
        /// </summary>
        public char QueryMode { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _QueryMode; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _QueryMode = value; }
        }
        /// <summary>
        /// 查询类型
        /// </summary>
        public char QueryType { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _QueryType; } [MethodImpl(MethodImplOptions.NoInlining)]
            set { _QueryType = value; }
        }
        #endregion
        /// <summary>
        /// These auto-properties have no defaults and no NoInlining attribute. Both stay null
        /// unless the caller sets them.
        /// </summary>
        public string StockAccount { get; set; }
        public string StockAccountSortFlag { get; set; }
    }
}
