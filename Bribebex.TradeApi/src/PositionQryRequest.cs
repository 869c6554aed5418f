
/*
 * Describes a position query as a set of independent inputs for a Request bound to one user.
 * QueryDirection, PositionStr, RequestNum, StockCode and ExchangeType sit behind private fields
 * with NoInlining accessors, while SpreadType and StockAccount are auto-implemented. Nothing ties
 * the fields together or checks them. A fresh instance therefore has '\0' chars, null strings and
 * a RequestNum of 0 until the caller assigns them.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 持仓查询
    /// </summary>
    public class PositionQryRequest : Request
    {
        /// <summary>
        /// The constructor only forwards the user; every query field keeps its default until set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PositionQryRequest(IUser user)
            : base(user)
        {
        }

        

        /// <summary>
        /// A single char whose allowed values are not checked here; an unset direction reads as
        /// '\0'.
        /// </summary>
        private char m_QueryDirection;
        /// <summary>
        /// 查询方向
        /// </summary>
        public char QueryDirection   
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_QueryDirection;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_QueryDirection = value;
            }
        }


        private string m_PositionStr;
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_PositionStr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_PositionStr = value;
            }
        }


        /// <summary>
        /// Zero, negative or very large counts are all stored unchanged.
        /// </summary>
        private int m_RequestNum;
        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_RequestNum;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_RequestNum = value;
            }
        }


        /// <summary>
        /// A null or empty code is stored exactly as given; the setter does not normalise one into
        /// the other.
        /// </summary>
        private string m_StockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StockCode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StockCode = value;
            }
        }

        private string m_ExchangeType;
        /// <summary>
        /// 交易所类别
        /// </summary>
        public string ExchangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_ExchangeType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_ExchangeType = value;
            }
        }
        /// <summary>
        /// Auto-implemented, so unlike the properties above, their accessors carry no NoInlining
        /// attribute. SpreadType starts at '\0' and StockAccount at null.
        /// </summary>
        public char SpreadType { get; set; }
        public string StockAccount { get; set; }
    }
}
