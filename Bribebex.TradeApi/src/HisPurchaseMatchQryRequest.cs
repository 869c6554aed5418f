
/*
 * Holds the inputs for a historical subscription-match query as plain mutable state, handed to the
 * Request base together with the user at construction. Each property reads and writes its own
 * private field with no checks, so the object carries whatever the caller last set: null for unset
 * strings and 0 for unset numbers. No member depends on another, so the properties can be set in
 * any order before the request is used.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 历史申购成交查询
    /// </summary>
    public class HisPurchaseMatchQryRequest : Request
    {
        /// <summary>
        /// Only the user goes to the base constructor. Every query field stays at its default until
        /// the caller sets it, so an unset range reads as StartDate 0 and EndDate 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HisPurchaseMatchQryRequest(IUser user)
            : base(user)
        {
        }

        private int m_StartDate;
        /// <summary>
        /// 起始日期
        /// </summary>
        public int StartDate
        {
            // NoInlining keeps this accessor a separate method call that the JIT does not fold
            // into its caller. The same holds for every accessor in this class.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StartDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StartDate = value;
            }
        }


        /// <summary>
        /// Nothing here checks that EndDate is not before StartDate; both are stored exactly as
        /// given.
        /// </summary>
        private int m_EndDate;
        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_EndDate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_EndDate = value;
            }
        }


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
        /// The count is stored unchanged, including zero or negative values, so any limit on it is
        /// left to whoever reads the request.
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
    }
}
