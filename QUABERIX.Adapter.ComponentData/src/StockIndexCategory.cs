using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.ComponentData
{
    /// <summary>
    /// Plain data holder; StockIndexType ties a category to the index passed to
    /// GetStockIndexCategory and GetStockIndexConstituent.
    /// </summary>
    public class StockIndexCategory
    {
        /// <summary>
        /// StockIndex type
        /// </summary>
        public StockIndexType StockIndexType { get; set; }
        /// <summary>
        /// CategoryName
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// CategoryId
        /// </summary>
        public long CategoryId { get; set; }
    }
}
