
/*
 * Holds the paging and colour filter for querying individual stock grade settings.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询个股等级设置
    /// </summary>
    public class QueryAlgoStockGradeRequest : Request
    {
        /// <summary>
        /// Starts at page 1 with GradeType 999, which the property's note gives as all colours
        /// rather than red (1) or green (2).
        /// </summary>
        public QueryAlgoStockGradeRequest(IUser user) : base(user)
        {
            PageIndex = 1;
            GradeType = 999;
        }

        public int PageIndex { get; set; }

        /// <summary>
        /// 颜色类别，全部999，红色1，绿色2
        /// </summary>
        public int GradeType { get; set; }
    }
}
