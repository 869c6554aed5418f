/*
 * Tracks a bond order and a stock order side by side, keeping each one's latest query response and
 * deriving status flags from its EntrustStatus code; each bond flag has a stock twin with the same
 * logic.
 */
using Bribebex.TradeApi;
using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 委托监控任务
    /// </summary>
    public class EntrustTask
    {
        public bool IsEntrusting { get; set; }
        public int ReplacedAmount { get; set; }
        public int ClosingAmount { get; set; }
        public EntrustQryResponse BondEntrustInfo { get; set; }
        public EntrustQryResponse StockEntrustInfo { get; set; }
        /// <summary>
        /// A response must exist and its status must be neither '6' nor '9'; a null response gives
        /// false.
        /// </summary>
        public bool IsBondEntrustSuccess => BondEntrustInfo != null && !new[] { '6', '9' }.Contains(BondEntrustInfo.EntrustStatus);
        public bool IsStockEntrustSuccess => StockEntrustInfo != null && !new[] { '6', '9' }.Contains(StockEntrustInfo.EntrustStatus);
        public bool IsBondEntrustDealed => BondEntrustInfo != null && BondEntrustInfo.EntrustStatus == '8';
        public bool IsStockEntrustDealed => StockEntrustInfo != null && StockEntrustInfo.EntrustStatus == '8';
        public bool IsBondEntrustCanCancel => BondEntrustInfo != null && BondEntrustInfo.CanCancel;
        public bool IsStockEntrustCanCancel => StockEntrustInfo != null && StockEntrustInfo.CanCancel;
        /// <summary>
        /// A null response counts as final, unlike the other flags, so a leg with no order reads as
        /// finished. Final codes are '6' through '9', so '7' and '8' are both final and successful.
        /// </summary>
        public bool IsBondEntrustFinalStatus => BondEntrustInfo == null || new[] { '6', '7', '8', '9' }.Contains(BondEntrustInfo.EntrustStatus);
        public bool IsStockEntrustFinalStatus => StockEntrustInfo == null || new[] { '6', '7', '8', '9' }.Contains(StockEntrustInfo.EntrustStatus);
    }
}
