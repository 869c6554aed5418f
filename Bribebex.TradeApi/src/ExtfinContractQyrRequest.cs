/*
 * Carries the filters for the order query named in the summary: a user given at construction plus
 * six settable values. Four are strings for stock code, exchange type and two status filters;
 * PositionStr and RequestNum are a string and an int that recur together in several other request
 * classes here. Each value is a private field behind a plain get/set property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上海固定收益平台委托查询
    /// </summary>
    public class ExtfinContractQyrRequest : Request
    {

        /// <summary>
        /// Only forwards the IUser to Request; none of the filters is set, so each starts null or
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExtfinContractQyrRequest(IUser user) : base(user) { }
        private string _positionStr;
        /// <summary>
        /// Count as an int with default 0; the class sets no default or upper bound.
        /// </summary>
        private int _requestNum;
        private string _stockCode;
        private string _exchangeType; // 交易所类型
        /// <summary>
        /// Both status filters are free text; the setters store them as given without checking them
        /// against any set of codes.
        /// </summary>
        private string _enBusinessStatus; // 委托状态
        private string _enContractStatus; // 合约状态




        /// <summary>
        /// Every property below is a direct get/set over its field; nothing is validated or
        /// derived.
        /// </summary>
        public string PositionStr
        {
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

        public string EnBusinessStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _enBusinessStatus; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _enBusinessStatus = value; }
        }

        public string EnContractStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _enContractStatus; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _enContractStatus = value; }
        }
    }
}
