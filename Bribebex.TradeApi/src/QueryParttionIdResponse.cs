/*
 * Carries the result of a partition-number query as plain settable properties on top of the
 * Response base type, with no logic of its own.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询分区编号
    /// </summary>
    public class QueryParttionIdResponse : Response
    {
        /// <summary>
        /// 分区号
        /// </summary>
        public int ParttionId { get; set; }
        public string ClientId { get; set; }
        /// <summary>
        /// Kept apart from the integer ParttionId above; nothing here ties the two together.
        /// </summary>
        public string PartitionId { get; set; }
        public string UftCode { get; set; }
        public string UftKeyCode { get; set; }
    }
}
