
/*
 * Carries the two optional inputs of a new-stock query, PositionStr and SubStockType, alongside
 * the user passed to the Request base. Both are strings held in private fields with NoInlining
 * accessors and no validation, so each stays null until assigned.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 新股查询
    /// </summary>
    public class NewStockQryRequest : Request
    {
        /// <summary>
        /// No query field is set here, so a fresh instance carries only the user.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NewStockQryRequest(IUser user)
            : base(user)
        {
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
        /// Any string is accepted; an empty string is stored as empty and is not converted to null.
        /// </summary>
        private string m_SubStockType;
        /// <summary>
        /// 类型
        /// </summary>
        public string SubStockType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_SubStockType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_SubStockType = value;
            }
        }
    }
}
