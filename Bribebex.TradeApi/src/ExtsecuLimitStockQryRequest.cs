/*
 * Holds the filter values for the position query in the summary: exchange type, stock code, stock
 * category and a position string, all strings exposed through plain get/set properties. Unlike
 * several other query classes here, it has PositionStr but no RequestNum count. The IUser given at
 * construction is passed to the Request base.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 头寸查询
    /// </summary>
    public class ExtsecuLimitStockQryRequest : Request
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        private string _exchangeType;
        /// <summary>
        /// 证券代码
        /// </summary>
        private string _stockCode;
        /// <summary>
        /// 证券类别
        /// </summary>
        private string _stockProperty;
        /// <summary>
        /// PositionStr has no summary; it is stored and returned unchanged and is null until set.
        /// </summary>
        private string _positionStr;
        /// <summary>
        /// Forwards the IUser to Request and leaves all four filters null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtsecuLimitStockQryRequest(IUser user) : base(user) { }

        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _exchangeType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _exchangeType = value; }
        }

        public string StockCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _stockCode; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _stockCode = value; }
        }

        /// <summary>
        /// Category is a free string; no list of allowed values is checked here.
        /// </summary>
        public string StockProperty
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _stockProperty; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _stockProperty = value; }
        }

        public string PositionStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _positionStr; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _positionStr = value; }
        }
    }
}
