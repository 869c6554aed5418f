/*
 * Holds the filter and paging values for a fixed-income entrust query, built around the user
 * passed to the base Request. Each property only stores and returns its value, with no checks.
 * Unset values stay at their defaults: null for strings, 0 for ints and '\0' for chars.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上海固定收益平台委托查询
    /// </summary>
    public class ExtfinEntrustQyrRequest : Request
    {
        /// <summary>
        /// These paging fields mirror those of the contract query. A caller can fill both requests
        /// the same way.
        /// </summary>
        private string _positionStr;
        /// <summary>
        /// Defaults to 0 if never set, and no range is enforced here.
        /// </summary>
        private int _requestNum;
        private string _stockCode;
        private string _exchangeType;
        /// <summary>
        /// The type is held as a char, so an unset value is '\0' rather than null.
        /// </summary>
        private char _entrustType;
        /// <summary>
        /// The user goes to the base Request without any check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtfinEntrustQyrRequest(IUser user) : base(user) { }

        /// <summary>
        /// Returns the stored cursor as given, so it is null until a caller sets it.
        /// </summary>
        public string PositionStr
        {
            // NoInlining keeps each accessor a real method call rather than letting the JIT inline
            // it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _positionStr; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _positionStr = value; }
        }

        public int RequestNum
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _requestNum; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _requestNum = value; }
        }

        /// <summary>
        /// An empty string is kept as empty and is not turned into null.
        /// </summary>
        public string StockCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _stockCode; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _stockCode = value; }
        }

        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        public char EntrustType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _entrustType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _entrustType = value; }
        }
        /// <summary>
        /// BeginDate and EndDate are separate ints, and nothing checks that BeginDate is not later
        /// than EndDate.
        /// </summary>
        public int BeginDate { get; set; }
        public string DatePosFlag { get; set; }
        public int EndDate { get; set; }
        /// <summary>
        /// Like EntrustType, EntrustBS and EntrustStatus default to '\0' when unset.
        /// </summary>
        public char EntrustBS { get; set; }
        public char EntrustStatus { get; set; }
        /// <summary>
        /// QueryCount is a string, unlike the int RequestNum, so a non-numeric value is stored as
        /// given.
        /// </summary>
        public string QueryCount { get; set; }
        public string QueryOption { get; set; }
    }
}
